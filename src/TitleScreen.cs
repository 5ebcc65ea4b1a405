/*
 * Runs the title screen: a three-page button menu (main, game setup, options) that slides between
 * pages, drawn over an animated light-ray background and a pulsing title image. Each Update
 * advances the ray angles and fades a 128x72 brightness grid. On cast frames it splits the rays
 * across a few thread-pool tasks that add brightness along each ray with Interlocked.Add, and
 * Update waits for them before the menu logic runs. Draw normalises the grid into the red channel
 * of a texture and blurs it up to 1280x720 through one or four shader passes, depending on
 * SettingsData.RayCastLevel, then draws the shadow, title, version and buttons. Choosing page
 * index 3 shrinks the rays and makes Update return SystemCommand.GoToGameScreen once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using System.Threading;
using System.Threading.Tasks;

namespace DarkHeartDungeon
{
  public class TitleScreen : Screen
  {
    private SpriteFont gameFont;
    private SpriteFont bigFont;

    /// <summary>
    /// The outer index is the page held in menu/NextMenu: 0 main, 1 setup, 2 options. Page 3 has no
    /// list; it stands for starting the game.
    /// </summary>
    private List<List<Button>> buttons;    

		private string versionNumber = "Demo - 0";

    private Texture2D titleImageText;
    private Texture2D mainTitleImage;
    private Texture2D playerSprite;

    /// <summary>
    /// One colour per grid cell; only R is rewritten later, and alpha stays at the 255 set in
    /// LoadContent.
    /// </summary>
    private Color[] backgroundData;
    /// <summary>
    /// Accumulated ray hits per grid cell, stored as int so tasks can add with Interlocked.Add; it
    /// decays by 5% on each cast frame.
    /// </summary>
    private int[] backgroundValues;
    private Texture2D light;
    
    System.Random random;

    /// <summary>
    /// The light grid is a tenth of the 1280x720 output in each direction; the render targets are
    /// 10x this size.
    /// </summary>
    private const int lightWidth = 128;
    private const int lightHeight = 72;

    private RenderTarget2D backgroundLight;

    Effect lightblur;

    /// <summary>
    /// Per-ray angle in radians, added to a base tilt of PI/32 when cast; lightRayDeltas holds each
    /// ray's angular velocity. Both are sized 400, above the 240 rays the highest level allows.
    /// </summary>
    private float[] lightRays;
    private float[] lightRayDeltas;

    /// <summary>
    /// Number of rays updated and cast. It starts at -290 and rises one per frame, so no rays are
    /// cast at first, and Update uses the negative values as a music timer.
    /// </summary>
    int raysActive;
    /// <summary>
    /// Overwritten on every UpdateBackground as (1 + RayCastLevel) * 80, giving 80, 160 or 240 for
    /// levels 0, 1 and 2.
    /// </summary>
    int maxLightRays = 400;

    private RenderTarget2D intermediary;
    private RenderTarget2D intermediary2;
    private RenderTarget2D intermediary3;

    private Texture2D shadow;

    /// <summary>
    /// -1 means no page is shown yet, so the first transition slides page 0 in; menuTransition
    /// counts down from transitionValue to 0 during a page change.
    /// </summary>
    private int menu = -1;
    private int menuTransition = transitionValue;
    private int nextMenu = 0;
    /// <summary>
    /// Setting a different page clamps it to 0..3 and restarts the 60-frame slide; setting the same
    /// page does nothing, so repeated clicks don't restart it.
    /// </summary>
    private int NextMenu
    {
      get { return nextMenu; }
      set
      {
        if (value != nextMenu)
        {
          menuTransition = transitionValue;
          nextMenu = value < 0 ? 0 : (value > 3 ? 3 : value);
        }
      }
    }

    const int transitionValue = 60;

    SystemCommand command = SystemCommand.DoNothing;

    /// <summary>
    /// Created once, on the first UpdateBackground; each cast frame replaces its entries with
    /// running tasks.
    /// </summary>
    private List<Task> lightTasks;

    public override void Initialize()
    {
      random = new Random();
      
      raysActive = -290;

      menu = -1;
      NextMenu = 0;
      
      section = 0;

      versionNumber = "1.0.1 - Release";
      ProgressData.Load();
    }

    public override void LoadContent(ContentManager content)
    {
      SettingsData.Load();

      titleImageText = content.Load<Texture2D>("Interface/TitleText");
      bigFont = content.Load<SpriteFont>("Interface/BigFont");
      gameFont = content.Load<SpriteFont>("Interface/GameFont");

      mainTitleImage = content.Load<Texture2D>("Interface/TitleImage");
      playerSprite = content.Load<Texture2D>("Entities/Player");

      light = content.Load<Texture2D>("Interface/light");
      lightblur = content.Load<Effect>("lightblur");
      
      shadow = content.Load<Texture2D>("Shadow");
      
      Button.LoadContent(content);
      CombinedButton.LoadContent(content);
      CombinedIconButton.LoadContent(content);

      // Start fully dark: opaque black colours and zero hit counts.
      backgroundData = new Color[lightWidth * lightHeight];
      backgroundValues = new int[lightWidth * lightHeight];
      for (int i = 0; i < lightWidth * lightHeight; i++)
      {
        backgroundData[i] = new Color(0, 0, 0, 255);
        backgroundValues[i] = 0;
      }
      
      backgroundLight = new RenderTarget2D(graphicsDevice, lightWidth, lightHeight);
      
      // The ping-pong surfaces for the blur passes in Draw; graphicsDevice must already be bound
      // through BindGraphicsDevice.
      intermediary = new RenderTarget2D(Screen.graphicsDevice, 10 * lightWidth, 10 * lightHeight);
      intermediary2 = new RenderTarget2D(Screen.graphicsDevice, 10 * lightWidth, 10 * lightHeight);
      intermediary3 = new RenderTarget2D(Screen.graphicsDevice, 10 * lightWidth, 10 * lightHeight);
      
       lightRays = new  float[400];
       lightRayDeltas = new float[400];
      
       // Every ray starts at PI/8, the angle its random walk is later pulled around.
       for (int i = 0; i < lightRays.Length; i++)
       {
         lightRays[i] = (float)Math.PI / 8;
         lightRayDeltas[i] = 0;
       }

      buttons = new List<List<Button>>();

      buttons.Add(new List<Button>());
      buttons[0].Add(new Button("Play", new Point(20, 558), new Function(GoToSetup)));
      buttons[0].Add(new Button("Options", new Point(20, 614), new Function(GoToOptions)));
      buttons[0].Add(new Button("Exit", new Point(20, 670), new Function(Exit)));

      buttons.Add(new List<Button>());
      // Arguments follow the order lower-bound test, step down, label, step up, upper-bound test,
      // matching the Min/Previous/Get/Next/Max methods below.
      buttons[1].Add(new CombinedButton("Campaign", new Point(20, 446), new EnabledFunction(MinCampaign), new Function(PreviousCampaign), new DataFunction(GetCampaign), new Function(NextCampaign), new EnabledFunction(MaxCampaign)));
      buttons[1].Add(new CombinedButton("Difficulty", new Point(20, 502), new EnabledFunction(MinDifficulty), new Function(LowerDifficulty), new DataFunction(GetDifficulty), new Function(RaiseDifficulty), new EnabledFunction(MaxDifficulty)));
      buttons[1].Add(new CombinedButton("Start", new Point(20, 558), new EnabledFunction(MinSection), new Function(PreviousSection), new DataFunction(GetSection), new Function(NextSection), new EnabledFunction(MaxSection)));
      buttons[1].Add(new CombinedIconButton("Character", new Point(20, 614), new EnabledFunction(MinSprite), new Function(PreviousSprite), new IndexFunction(GetSprite), playerSprite, new Function(NextSprite), new EnabledFunction(MaxSprite)));
      buttons[1].Add(new Button("Play", new Point(242, 670), new Function(Play)));
      buttons[1].Add(new Button("Back", new Point(20, 670), new Function(GoBack)));

      buttons.Add(new List<Button>());
      buttons[2].Add(new CombinedButton("Music", new Point(20, 446), new EnabledFunction(MenuFunctions.MusicVolumeMin), new Function(MenuFunctions.MusicVolumeDown), new DataFunction(MenuFunctions.GetMusicVolume), new Function(MenuFunctions.MusicVolumeUp), new EnabledFunction(MenuFunctions.MusicVolumeMax)));
      buttons[2].Add(new CombinedButton("Sound", new Point(20, 502), new EnabledFunction(MenuFunctions.SoundVolumeMin), new Function(MenuFunctions.SoundVolumeDown), new DataFunction(MenuFunctions.GetSoundVolume), new Function(MenuFunctions.SoundVolumeUp), new EnabledFunction(MenuFunctions.SoundVolumeMax)));



      buttons[2].Add(new CombinedButton("Light Quality", new Point(20, 558), new EnabledFunction(MenuFunctions.LightQualityMin), new Function(MenuFunctions.LightQualityDown), new DataFunction(MenuFunctions.GetLightQuality), new Function(MenuFunctions.LightQualityUp), new EnabledFunction(MenuFunctions.LightQualityMax)));
      buttons[2].Add(new CombinedButton("Tile Grid", new Point(20, 614), new EnabledFunction(MenuFunctions.TileGridMin), new Function(MenuFunctions.HideTileGrid), new DataFunction(MenuFunctions.GetTileGrid), new Function(MenuFunctions.ShowTileGrid), new EnabledFunction(MenuFunctions.TileGridMax)));

      buttons[2].Add(new Button("Delete save", new Point(242, 670), new Function(SaveData.Delete)));

      buttons[2].Add(new Button("Back", new Point(20, 670), new Function(GoBack)));
    }

    /// <summary>
    /// LoadContent builds render targets from graphicsDevice, so this has to run before it.
    /// </summary>
    public static void BindGraphicsDevice(GraphicsDevice currentGraphicsDevice)
    {
      graphicsDevice = currentGraphicsDevice;
    }

    private void DoNothing() { }

    int backgroundFrame;

    bool needToWait = false;

    private void UpdateBackground()
    {
      needToWait = false;
      
      // The task count is the pool's minimum worker threads minus one, clamped to 1..3; e.g. 8
      // gives 3 tasks and 1 gives 1. The DoNothing tasks are never started; they only fill slots
      // that later get replaced.
      if (lightTasks == null)
      {
        int threads, completion;
        ThreadPool.GetMinThreads(out threads, out completion);

        Console.Out.WriteLine("Minimum Worker Threads: " + threads + ", Minimum I/O threads: " + completion);

        lightTasks = new List<Task>();
        for (int i = 0; i < MathHelper.Clamp(threads - 1, 1, 3); i++)
          lightTasks.Add(new Task(DoNothing));
      }

      maxLightRays = (1 + SettingsData.RayCastLevel) * 80;

      // While the game isn't being started, rays grow one per frame up to the cap or drop three
      // per frame if the cap fell; e.g. 240 after a drop to 80 steps down to 78, then climbs to
      // 80. Once NextMenu is 3 they shrink by 5 + 2*level per frame.
      if (NextMenu != 3)
      {
        if (raysActive < maxLightRays)
          raysActive++;
        else if (raysActive > maxLightRays)
          raysActive -= 3;
      }
      else raysActive -= 5 + SettingsData.RayCastLevel * 2;

      // Each ray does a damped random walk. The angle moves by an eighth of its velocity and
      // shrinks by 0.08%. The velocity gets a uniform nudge within ±PI/6000 minus a restoring term
      // toward PI/7, which grows with the distance from PI/8.
      for (int i = 0; i < raysActive; i++)
      {
        lightRays[i] += lightRayDeltas[i] / 8f;
        lightRays[i] *= 0.9992f;
        
        lightRayDeltas[i] += (float)(random.NextDouble() * Math.PI / 3000 - Math.PI / 6000 - (lightRays[i] - Math.PI / 7) * Math.Abs(lightRays[i] - Math.PI / 8) / 1100d);
      }

      // At levels 0 and 1 the fade and cast run every other frame, with backgroundFrame
      // alternating; at level 2 backgroundFrame stays 0 and they run every frame.
      if (backgroundFrame == 0)
      {
        // Each cell keeps 95%, truncated, so every positive cell loses at least 1 (10 becomes 9)
        // and unlit areas reach 0.
        for (int i = 0; i < lightWidth * lightHeight; i++)
          backgroundValues[i] = (int)(backgroundValues[i] * 0.95f);
        
        // Higher levels cast more rays, so each hit adds less: 6, 5 or 4.
        byte lightIncrement = 6;
        if (SettingsData.RayCastLevel == 1) lightIncrement = 5;
        if (SettingsData.RayCastLevel == 2) lightIncrement = 4;

        if (raysActive > 0)
        {
          // Rays are split into contiguous ranges by integer division; e.g. 160 rays over 3 tasks
          // gives 0–53, 53–106 and 106–160. j copies i so each lambda keeps its own index.
          for (int i = 0; i < lightTasks.Count; i++)
          {
            int j = i;
            lightTasks[j] = Task.Factory.StartNew(() => { LightRayCast(j * raysActive / lightTasks.Count, (j + 1) * raysActive / lightTasks.Count, lightIncrement); });
          }

          // Update waits on these tasks after Button.InputUpdate and before the menu logic, so
          // input polling overlaps the cast.
          needToWait = true;
        }

        if (SettingsData.RayCastLevel < 2) backgroundFrame = 1;
      }
      else if (backgroundFrame == 1)
        backgroundFrame = 0;
    }

    /// <summary>
    /// Walks rays [from, to) across the grid, adding lightIncrement to each cell they pass. Several
    /// tasks run this at once on separate ray ranges but can hit the same cells, which is why
    /// Interlocked.Add is used.
    /// </summary>
    void LightRayCast(int from, int to, byte lightIncrement)
    {
      for (int i = from; i < to; i++)
      {
        int lightRayDensity = 1;
        // At level 0 the start points and bounds are halved, so rays fill only the top-left 64x36
        // cells, which Draw stretches over the whole screen.
        if (SettingsData.RayCastLevel == 0) lightRayDensity = 2;

        // Starts lie left of and above the grid. X starts at -6 and moves one cell left every 36
        // rays, and Y cycles -1..4 every 6 rays, both divided by the density as integers. E.g. i =
        // 40 at density 1 starts at (-7, 3).
        Vector2 end = new Vector2((-6 - i / 36) / lightRayDensity, (-1 + i % 6) / lightRayDensity);
        // A step of 0.8 cells along X, tilted by PI/32 and then by the ray's current angle.
        Vector2 delta = new Vector2(0.8f, 0f);
        
        delta = Vector2.Transform(delta, Matrix.CreateRotationZ(MathHelper.Pi / 32));
        delta = Vector2.Transform(delta, Matrix.CreateRotationZ(lightRays[i]));

        // Walk until the ray passes the right or bottom edge, or drifts to -8 in X or -4 in Y.
        while ((int)end.X < lightWidth / lightRayDensity && (int)end.Y < lightHeight / lightRayDensity && end.X > -8f && end.Y > -4f)
        {
          // Casting truncates toward zero, so without this test points between -1 and 0 would land
          // in row or column 0.
          if (end.X > 0 && end.Y > 0)
            Interlocked.Add(ref backgroundValues[(int)end.X + lightWidth * (int)end.Y], lightIncrement);

          end += delta;
        }
      }
    }

    /// <summary>
    /// Starts a new run at the chosen section: sets that section's floor, resets health to 4 and
    /// every item count to 0, saves, then moves to page 3 to start the game.
    /// </summary>
    public void Play()
    {
      SaveData.Floor = MetaData.FloorSectionNumbers[section];

      SaveData.Health = 4;
      SaveData.HealthPotions = 0;
      SaveData.Daggers = 0;
      SaveData.InvisibilityPotions = 0;
      SaveData.Torches = 0;
      SaveData.Resurrections = 0;

      SaveData.Save();

      NextMenu = 3;
    }

    public void GoToSetup()
    {
      // With an existing save, setup is skipped and the game starts directly.
      if (SaveData.Exists())
      {
        NextMenu = 3;
        return;
      }

      NextMenu = 1;
    }

    public void GoToOptions()
    {
      NextMenu = 2;
    }

    public void Exit()
    {
      command = SystemCommand.Exit;
    }

    public bool MinCampaign()
    {
      return SaveData.Campaign == 0;
    }

    public bool MaxCampaign()
    {
      return SaveData.Campaign == SaveData.AvailableCampaigns.Length - 1;
    }

    public void PreviousCampaign()
    {
      // Changing campaign reloads MetaData and resets the section, since section names and counts
      // are read from the loaded data.
      SaveData.Campaign--;
      MetaData.Load();

      section = 0;
    }

    public void NextCampaign()
    {
      SaveData.Campaign++;
      MetaData.Load();

      section = 0;
    }

    public string GetCampaign()
    {
      return SaveData.AvailableCampaigns[SaveData.Campaign];
    }

    /// <summary>
    /// Indexed by SaveData.Difficulty; the 3 in MaxDifficulty is the last index here.
    /// </summary>
    private string[] difficulties = { "Easy", "Normal", "Hard", "Perfection" };

    public bool MinDifficulty()
    {
      return SaveData.Difficulty == 0;
    }
    public bool MaxDifficulty()
    {
      return SaveData.Difficulty == 3;
    }

    public void LowerDifficulty()
    {
      SaveData.Difficulty--;
    }
    public void RaiseDifficulty()
    {
      SaveData.Difficulty++;
    }

    public string GetDifficulty()
    {
      return difficulties[SaveData.Difficulty];
    }

    int section = 0;

    public bool MinSection()
    {
      return section == 0;
    }
    /// <summary>
    /// The cap is the first section whose unlock flag is false or that the campaign lacks; e.g.
    /// with EyePoker and Arachnicide set but not Extermination, and enough sections, the cap is 2.
    /// </summary>
    public bool MaxSection()
    {
      if (!ProgressData.EyePoker || MetaData.NumberOfSections < 2) return section == 0;
      if (!ProgressData.Arachnicide || MetaData.NumberOfSections < 3) return section == 1;
      if (!ProgressData.Extermination || MetaData.NumberOfSections < 4) return section == 2;
      if (!ProgressData.SkullCrusher || MetaData.NumberOfSections < 5) return section == 3;
      if (!ProgressData.Exorcist || MetaData.NumberOfSections < 6) return section == 4;
      if (!ProgressData.HeartBreaker || MetaData.NumberOfSections < 7) return section == 5;
      return section == 6;
    }

    public void PreviousSection()
    {
      section--;
      if (section < 0) section = 0;
    }

    public void NextSection()
    {
      // Each unlock flag, checked in order, caps the section at its position, and 6 is the overall
      // limit.
      section++;
      if (!ProgressData.EyePoker && section > 0) section = 0;
      if (!ProgressData.Arachnicide && section > 1) section = 1;
      if (!ProgressData.Extermination && section > 2) section = 2;
      if (!ProgressData.SkullCrusher && section > 3) section = 3;
      if (!ProgressData.Exorcist && section > 4) section = 4;
      if (!ProgressData.HeartBreaker && section > 5) section = 5;
      if (section > 6) section = 6;
    }
    
    public string GetSection()
    {
      // Loads MetaData on first use if nothing has loaded it yet.
      if (!MetaData.Loaded)
          MetaData.Load();

      return MetaData.FloorSections[section];
    }

    public bool MinSprite()
    {
      return SaveData.SpriteVersion == 0;
    }

    public bool MaxSprite()
    {
      return SaveData.SpriteVersion == 1;
    }

    public void NextSprite()
    {
      SaveData.SpriteVersion++;
    }

    public void PreviousSprite()
    {
      SaveData.SpriteVersion--;
    }

    public int GetSprite()
    {
      return SaveData.SpriteVersion;
    }

    public void GoBack()
    {
      NextMenu = 0;
      // Returning to the main page also resets the section and reloads ProgressData.
      section = 0;

      ProgressData.Load();
    }

    public override SystemCommand Update()
    {
      // raysActive rises one per frame from -290, so the music stops on the third Update and the
      // title theme starts on the 101st.
      if (raysActive == -288) MusicManager.Stop();
      else if (raysActive == -190) MusicManager.PlayTitleTheme();

      UpdateBackground();

      Button.InputUpdate();

      if (needToWait)
      {
        for (int i = 0; i < lightTasks.Count; i++)
          lightTasks[i].Wait();
        needToWait = false;
      }

      // Buttons take input only after the slide has finished.
      if (menuTransition <= 0 && menu >= 0)
      {
        foreach (Button button in buttons[menu])
          button.Update();
      }
      else
      {
        // The outgoing page moves by 480(1 - cos(pi/2 * elapsed/30)), reaching 480 after 30
        // frames. The incoming offset 480(1 - cos(pi/2 * t/30)) runs from 960 at t=60 to 480 at
        // t=30 and 0 at t=0. menu becomes NextMenu when the count reaches 0.
        menuTransition--;

        if (menuTransition <= 0)
          menu = NextMenu;

        if (menu >= 0 && menu < buttons.Count)
          foreach (Button button in buttons[menu])
            button.SetOffset((int)(480 * (1 - Math.Cos(Math.PI / 2 * (transitionValue - menuTransition) / (transitionValue / 2)))));

        if (NextMenu < buttons.Count)
          foreach (Button button in buttons[NextMenu])
            button.SetOffset((int)(480 * (1 - Math.Cos(Math.PI / 2 * menuTransition / (transitionValue / 2)))));
      }

      if (menu == 3)
      {
        MusicManager.Stop();
        command = SystemCommand.GoToGameScreen;
      }

      // The command is cleared before it is returned, so an exit or game start is reported only
      // once.
      if (command != SystemCommand.DoNothing)
      {
        SystemCommand commandSend = command;
        command = SystemCommand.DoNothing;

        return commandSend;
      }

      return SystemCommand.DoNothing;
    }

		/// <summary>
		/// Scales the hit counts by the largest one, but never by less than 650, so a dim grid
		/// isn't stretched to full brightness. A 0.7 power curve then maps them into 0..254 red;
		/// e.g. 325 with max 650 gives 254 * 0.5^0.7 ≈ 156.
		/// </summary>
		void SetUpBackgroundData()
		{
			int max = 650;
			for (int i = 0; i < lightWidth * lightHeight; i++)
			{
				if (backgroundValues[i] > max)
					max = backgroundValues[i];
			}

			for (int i = 0; i < lightWidth * lightHeight; i++)
			{
				backgroundData[i].R = (byte)(254 * Math.Pow((float)backgroundValues[i] / max, 0.7));
			}
		}

    float heartbeat;

    /// <summary>
    /// Expects spriteBatch to be begun on entry and leaves it begun again with NonPremultiplied
    /// blending.
    /// </summary>
    public override void Draw(SpriteBatch spriteBatch)
    {
      spriteBatch.End();

      // Uploads only on frames right after a cast (backgroundFrame is 1 then at levels 0 and 1),
      // or on every frame at level 2.
      if (SettingsData.RayCastLevel == 2 || backgroundFrame == 1)
        SetUpBackgroundData();

      if (SettingsData.RayCastLevel == 2 || backgroundFrame == 1)
        backgroundLight.SetData(backgroundData);

      graphicsDevice.SetRenderTarget(intermediary);
      graphicsDevice.Clear(Color.Black);
      spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);

      // Pass 0 stretches the 128x72 grid to 1280x720. Level 2 then runs passes 1–3 through
      // intermediary2 and intermediary3, while other levels apply pass 1 straight onto the screen
      // target.
      lightblur.Techniques[0].Passes[0].Apply();
      spriteBatch.Draw(backgroundLight, new Rectangle(0, 0, 10 * lightWidth, 10 * lightHeight), Color.White);

      spriteBatch.End();

      if (SettingsData.RayCastLevel == 2)
      {
        graphicsDevice.SetRenderTarget(intermediary2);
        graphicsDevice.Clear(Color.Black);
        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);

        lightblur.Techniques[0].Passes[1].Apply();
        spriteBatch.Draw(intermediary, new Rectangle(0, 0, 10 * lightWidth, 10 * lightHeight), Color.White);

        spriteBatch.End();

        graphicsDevice.SetRenderTarget(intermediary3);
        graphicsDevice.Clear(Color.Black);
        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);

        lightblur.Techniques[0].Passes[2].Apply();
        spriteBatch.Draw(intermediary2, new Rectangle(0, 0, 10 * lightWidth, 10 * lightHeight), Color.White);

        spriteBatch.End();

        graphicsDevice.SetRenderTarget(ScreenRenderTarget2D.Get());
        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);

        lightblur.Techniques[0].Passes[3].Apply();
        spriteBatch.Draw(intermediary3, new Rectangle(0, 0, 10 * lightWidth, 10 * lightHeight), new Rectangle(0, 0, 10 * lightWidth, 10 * lightHeight), Color.White);
      }
      else
      {
        graphicsDevice.SetRenderTarget(ScreenRenderTarget2D.Get());
        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);

        lightblur.Techniques[0].Passes[1].Apply();
        if (SettingsData.RayCastLevel == 1)
          spriteBatch.Draw(intermediary, new Rectangle(0, 0, 10 * lightWidth, 10 * lightHeight), new Rectangle(0, 0, 10 * lightWidth, 10 * lightHeight), Color.White);
        else
          spriteBatch.Draw(intermediary, new Rectangle(0, 0, 10 * lightWidth, 10 * lightHeight), new Rectangle(0, 0, 5 * lightWidth, 5 * lightHeight), Color.White);
      }

      spriteBatch.End();
      
      spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null, null, null);
      
      // The shadow's x is the negated outgoing or incoming slide offset, whichever is closer to 0.
      // Its width is 274 for the main page and 634 for the others.
      if (menu >= 0 && (menuTransition == 0 || menuTransition > transitionValue / 2))
        spriteBatch.Draw(shadow, new Rectangle(Math.Max((int)(-480 * (1 - Math.Cos(Math.PI / 2 * (transitionValue - menuTransition) / (transitionValue / 2)))), (int)(-480 * (1 - Math.Cos(Math.PI / 2 * menuTransition / (transitionValue / 2))))), buttons[menu][0].Top - 20, 274 + (menu > 0 ? 360 : 0), 700), new Color(0, 0, 0, 180));
      else if (menu >= 0 && NextMenu < buttons.Count) 
        spriteBatch.Draw(shadow, new Rectangle(Math.Max((int)(-480 * (1 - Math.Cos(Math.PI / 2 * (transitionValue - menuTransition) / (transitionValue / 2)))), (int)(-480 * (1 - Math.Cos(Math.PI / 2 * menuTransition / (transitionValue / 2))))), buttons[NextMenu][0].Top - 20, 274 + (NextMenu > 0 ? 360 : 0), 700), new Color(0, 0, 0, 180));

      Color titleColor = new Color(0, 0, 0, 255);
      spriteBatch.Draw(titleImageText, new Rectangle(100, 140, 1200, 450), titleColor);

			// Two sin^16 pulses 0.12 of a cycle apart make a double beat, and heartbeat advances
			// 0.0107 per Draw, about 93 frames per cycle. The rectangle grows by heartBreath while
			// staying centred at (640, 360), and the second 30x30 frame is used once HeartBreaker
			// is set.
			int heartBreath = (int)(32 * (Math.Pow(Math.Max(Math.Sin(heartbeat * Math.PI * 2), 0), 16) + Math.Pow(Math.Max(Math.Sin((heartbeat + 0.12f) * Math.PI * 2), 0), 16)));
			heartbeat += 0.0107f;
			if (heartbeat > 1)
				heartbeat--;

			spriteBatch.Draw(mainTitleImage, new Rectangle((1130 - heartBreath) / 2, (570 - heartBreath) / 2, 150 + heartBreath, 150 + heartBreath), new Rectangle(ProgressData.HeartBreaker ? 30 : 0, 0, 30, 30), titleColor);

      // Aligned to the right and bottom edges of a 1280x720 screen.
      spriteBatch.DrawString(gameFont, versionNumber, new Vector2(1280 - gameFont.MeasureString(versionNumber).X, 720 - gameFont.MeasureString(versionNumber).Y), titleColor);

      // Shows the current page when idle or during the first half of a slide, and the incoming
      // page otherwise.
      if (menu >= 0 && (menuTransition == 0 || menuTransition > transitionValue / 2 && menu < buttons.Count))
      {
        foreach (Button button in buttons[menu])
          button.Draw(spriteBatch);
      }
      else if (NextMenu < buttons.Count)
      {
        foreach (Button button in buttons[NextMenu])
          button.Draw(spriteBatch);
      }
    }
  }
}
