/*
 * Plays one looping background theme at a time, fading out the theme being replaced. The Play
 * methods only set CurrentSong, and nothing is heard until Update. Update, called repeatedly,
 * either fades the previous theme over 100 calls and then stops it, or, once no fade is running,
 * sets the current theme's volume and restarts it whenever it has stopped, which is how themes
 * repeat. The new theme therefore starts only after the old one has fully faded. Stop hands the
 * current theme to the fade, FullStop silences everything at once, and Dispose releases the
 * instances. After a no-audio-hardware load, Update, Stop, FullStop and Dispose do nothing.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace DarkHeartDungeon
{
    public static class MusicManager
    {
        static SoundEffectInstance mainThemeInstance;
        static SoundEffectInstance baseThemeInstance;
        static SoundEffectInstance spiderThemeInstance;
        static SoundEffectInstance batThemeInstance;
        static SoundEffectInstance wraithThemeInstance;
        static SoundEffectInstance heartThemeInstance;

        /// <summary>
        /// currentSong is the theme Update keeps playing. previousSong is the theme being faded
        /// out, and previousSongLeft counts the fade down from 100 as a percentage of full volume.
        /// </summary>
        static SoundEffectInstance currentSong;
        static SoundEffectInstance previousSong;
        static int previousSongLeft;

        static bool noSound = false;

        static SoundEffectInstance CurrentSong
        {
            get { return currentSong; }
            // Assigning the theme that is already current changes nothing, so repeated calls with
            // the same theme have no effect.
            set
            {
                if (currentSong != value)
                {
                    // Only a theme that was actually set gets faded out; the first assignment
                    // starts with no fade, and a theme that never started while another fades is
                    // simply replaced.
                    if (currentSong != null && previousSong == null)
                    {
                        previousSongLeft = 100;
                        previousSong = currentSong;
                    }
                    currentSong = value;
                }
            }
        }

        public static void LoadContent(ContentManager content)
        {
            try
            {
                mainThemeInstance = content.Load<SoundEffect>("Music/TitleTheme").CreateInstance();
                baseThemeInstance = content.Load<SoundEffect>("Music/BaseTheme").CreateInstance();
                spiderThemeInstance = content.Load<SoundEffect>("Music/SpiderTheme").CreateInstance();
                batThemeInstance = content.Load<SoundEffect>("Music/BatTheme").CreateInstance();
                wraithThemeInstance = content.Load<SoundEffect>("Music/WraithTheme").CreateInstance();
                heartThemeInstance = content.Load<SoundEffect>("Music/SlowTheme").CreateInstance();
            }
            catch (NoAudioHardwareException)
            {
                noSound = true;
            }
            // The fade state is reset even when no audio hardware was found.
            currentSong = null;
            previousSong = null;
            previousSongLeft = 0;
        }

        public static void Update()
        {
            if (!noSound)
            {
                if (previousSong != null)
                {
                    // Volume is the setting ÷ 10 × 0.7 × remaining percentage. MusicVolume 10 with
                    // 50 left gives 0.35. The final call runs at 1%, after which the theme is
                    // stopped immediately and the fade slot is cleared.
                    previousSong.Volume = SettingsData.MusicVolume / 10.0f * 0.7f * previousSongLeft / 100.0f;
                    previousSongLeft--;
                    if (previousSongLeft <= 0)
                    {
                        previousSong.Stop(true);
                        previousSong = null;
                        previousSongLeft = 0;
                    }
                }
                else if (currentSong != null)
                {
                    // Rewriting the volume on every call lets setting changes apply while the
                    // theme plays. MusicVolume 5 gives 0.35.
                    currentSong.Volume = SettingsData.MusicVolume / 10.0f * 0.7f;
                    if (currentSong.State == SoundState.Stopped)
                    {
                        currentSong.Play();
                    }
                }
            }
        }

        public static void PlayTitleTheme()
        {
            CurrentSong = mainThemeInstance;
        }

        public static void PlayBaseTheme()
        {
            CurrentSong = baseThemeInstance;
        }

        public static void PlaySpiderTheme()
        {
            CurrentSong = spiderThemeInstance;
        }

        public static void PlayBatTheme()
        {
            CurrentSong = batThemeInstance;
        }

        public static void PlayWraithTheme()
        {
            CurrentSong = wraithThemeInstance;
        }

        public static void PlayHeartTheme()
        {
            CurrentSong = heartThemeInstance;
        }

        /// <summary>
        /// Any theme still fading is cut off at once, and the current theme then starts its own
        /// 100-call fade. No theme is left current afterwards, so Update starts nothing until
        /// another Play call.
        /// </summary>
        public static void Stop()
        {
            if (!noSound)
            {
                if (previousSong != null)
                {
                    previousSong.Stop();
                }
                if (currentSong != null && (previousSong == null || previousSong.State == SoundState.Stopped))
                {
                    previousSong = currentSong;
                    previousSongLeft = 100;
                    currentSong = null;
                }
            }
        }

        /// <summary>
        /// Pausing before stopping ends each instance immediately. All six themes are stopped so
        /// that none keeps playing through a stale reference, and none is wanted any more, so
        /// Update starts none again.
        /// </summary>
        public static void FullStop()
        {
            if (!noSound)
            {
                if (previousSong != null)
                {
                    previousSong.Pause();
                    previousSong.Stop();
                }
                if (currentSong != null)
                {
                    currentSong.Pause();
                    currentSong.Stop();
                }

                mainThemeInstance.Stop();
                baseThemeInstance.Stop();
                spiderThemeInstance.Stop();
                batThemeInstance.Stop();
                wraithThemeInstance.Stop();
                heartThemeInstance.Stop();

                currentSong = null;
                previousSong = null;
            }
        }

        /// <summary>
        /// Call this only at shutdown. Update or FullStop after this would use disposed instances.
        /// </summary>
        public static void Dispose()
        {
            if (!noSound)
            {
                mainThemeInstance.Dispose();
                baseThemeInstance.Dispose();
                spiderThemeInstance.Dispose();
                batThemeInstance.Dispose();
                wraithThemeInstance.Dispose();
                heartThemeInstance.Dispose();
            }
        }
    }
}
