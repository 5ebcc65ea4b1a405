using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;

namespace DarkHeartDungeon.Tests
{
    /// <summary>
    /// What the play tests share: floors written from text beside the program, turns taken through
    /// the player's queued move (the keyboard's own way in), clicks put where ControlHelper would
    /// put the mouse, and private state read by reflection where the game has no public way.
    /// </summary>
    static class Play
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        // Rows of 16 tile codes; y runs down, x across.
        public static readonly string[] Rooms =
        {
            "3333333333333333", "3330333333333333", "3333333333333333", "3720533333333333",
            "3330000000003333", "3330333333333333", "3333333333333333", "3333333333333333",
            "3300000000000033", "3333333333333333", "3333333333333333", "3333333333333333",
        };
        public static readonly string[] Open = Enumerable.Range(0, 12)
            .Select(y => y == 0 || y == 11 ? new string('3', 16) : "3" + new string('0', 14) + "3").ToArray();
        // Two halves split by a wall at x = 8 with a closed door at (8, 5).
        public static readonly string[] Halves = Open
            .Select((r, y) => y == 0 || y == 11 ? r : r.Substring(0, 8) + (y == 5 ? "2" : "3") + r.Substring(9)).ToArray();

        public static readonly Point Potion = new Point(1050, 140), Dagger = new Point(1050, 230),
            Invisibility = new Point(1190, 230), Torch = new Point(1050, 330);

        static bool loaded;
        static int files;

        public static void Init()
        {
            if (loaded) return;
            Entity.LoadSharedContent(TestGame.ContentManager, TestGame.Instance.GraphicsDevice);
            AudioManager.LoadContent(TestGame.ContentManager);
            loaded = true;
        }

        /// <summary>The save, the trophies (their setters only add) and the pointer back to a fresh start.</summary>
        public static void Reset()
        {
            SaveData.Delete();
            SaveData.Load();
            ProgressData.Delete();
            ForgetTrophies();
            Pointer(Point.Zero, false, false);
        }

        /// <summary>Clears the trophies in memory, so that ProgressData.Load shows what was saved.</summary>
        public static void ForgetTrophies()
        {
            foreach (FieldInfo f in typeof(ProgressData).GetFields(Any).Where(f => f.FieldType == typeof(bool)))
                f.SetValue(null, false);
        }

        public static T Get<T>(object o, string name) => (T)Field(o.GetType(), name).GetValue(o);

        static FieldInfo Field(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new MissingFieldException(name);
        }

        /// <summary>Writes a data file beside the program and returns the name TitleContainer opens.</summary>
        public static string File(string text)
        {
            string name = "TestFloors/f" + files++ + ".floor";
            Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "TestFloors"));
            System.IO.File.WriteAllText(Path.Combine(AppContext.BaseDirectory, name), text);
            return name;
        }

        public static string Layout(string[] rows, params string[] entities) =>
            string.Join("\n", rows.Select(r => string.Join(" ", r.ToCharArray())).Concat(entities));

        public static BasicFloor Floor(string[] rows, params string[] entities) =>
            Loaded(new BasicFloor(File("Test floor\n" + Layout(rows, entities))));

        public static T Loaded<T>(T floor) where T : Floor
        {
            floor.ReloadLevel();
            floor.LoadContent(TestGame.ContentManager);
            return floor;
        }

        public static Player Player(Floor f) => Get<Player>(f, "player");
        public static List<Enemy> Enemies(Floor f) => Get<List<Enemy>>(f, "enemies");
        public static int[,] Tiles(Floor f) => Get<int[,]>(f, "tiles");
        public static BossManager Manager(Floor f) => Get<BossManager>(f, "bossManager");

        /// <summary>The light at the centre of tile (x, y).</summary>
        public static int Light(BasicFloor f, int x, int y)
        {
            int level = Get<int>(f, "raycastLevel");
            return Get<int[,]>(f, "light")[x * level + level / 2, y * level + level / 2];
        }

        public static void Frames(Floor f, int n)
        {
            for (int i = 0; i < n; i++) f.Update();
        }

        /// <summary>Turns wait until the player's light has grown past 50.</summary>
        public static void Ready(BasicFloor f)
        {
            for (int i = 0; i < 300 && Get<int>(f, "playerLight") <= 50; i++) f.Update();
        }

        /// <summary>Queues a move (MoveUp, MoveDown, MoveLeft, MoveRight or StayStill) as a held key does.</summary>
        public static void Queue(Player p, string move)
        {
            FieldInfo q = Field(typeof(Player), "queueNextMoveDelegate");
            q.SetValue(p, Delegate.CreateDelegate(q.FieldType, p, typeof(Entity).GetMethod(move, Any)));
        }

        /// <summary>Runs frames until the player has taken the queued move and waits for input again.</summary>
        public static void Idle(BasicFloor f)
        {
            Player p = Player(f);
            for (int i = 0; i < 600; i++)
            {
                f.Update();
                if (Get<object>(p, "queueNextMoveDelegate") == null && Get<bool>(f, "playerTurn") && p.moveDirection == MoveDirection.Undecided)
                    return;
            }
            throw new TimeoutException("the turn did not end");
        }

        public static void Turn(BasicFloor f, string move)
        {
            Queue(Player(f), move);
            Idle(f);
        }

        public static void Pointer(Point p, bool pressed, bool released)
        {
            typeof(ControlHelper).GetProperty("X").SetValue(null, p.X);
            typeof(ControlHelper).GetProperty("Y").SetValue(null, p.Y);
            typeof(ControlHelper).GetProperty("Pressed").SetValue(null, pressed);
            typeof(ControlHelper).GetProperty("Released").SetValue(null, released);
        }

        /// <summary>A press and a release at p, one frame each.</summary>
        public static void Click(Action frame, Point p)
        {
            // Two presses within 260 ms make a double click, which the player reads as a wait.
            Thread.Sleep(300);
            Pointer(p, true, false);
            frame();
            Pointer(p, false, true);
            frame();
            Pointer(Point.Zero, false, false);
        }

        public static void Click(Floor f, Point p) => Click(f.Update, p);

        public static void Campaign(string name) => SaveData.Campaign = Array.IndexOf(SaveData.AvailableCampaigns, name);
    }

    /// <summary>Each test starts and ends with no save, no trophies and no pointer.</summary>
    public abstract class GameTest : IDisposable
    {
        protected GameTest()
        {
            Play.Init();
            Play.Reset();
        }

        public void Dispose() => Play.Reset();
    }
}
