/*
 * Plays the game's one-shot sound effects, keeping one preloaded SoundEffectInstance per sound in
 * static fields. LoadContent must run first. If it reports no audio hardware, noSound is set, and
 * every later method then returns without touching the instances. All volumes come from
 * SettingsData.SoundVolume. Update reapplies them to most sounds, while Footsteps and WallCollide
 * set their own volume at play time, divided by a distance.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace DarkHeartDungeon
{
    public static class AudioManager
    {
        /// <summary>
        /// Each sound has a single instance, so a sound triggered again while its clip is still
        /// running cannot be heard as a second overlapping copy.
        /// </summary>
        static SoundEffectInstance click;
        static SoundEffectInstance mouseOver;
        static SoundEffectInstance footsteps;
        static SoundEffectInstance wallCollide;
        static SoundEffectInstance doorOpen;
        static SoundEffectInstance unlock;
        static SoundEffectInstance keyDrop;
        static SoundEffectInstance eyeHit;
        static SoundEffectInstance spiderHit;
        static SoundEffectInstance batHit;
        static SoundEffectInstance skeletonDeath;
        static SoundEffectInstance wraithDeath;
        static SoundEffectInstance wraithBossLaugh;
        static SoundEffectInstance heartDeath;

        /// <summary>
        /// Every public method checks this flag before touching an instance. Instances loaded
        /// before the exception stay assigned but are never played.
        /// </summary>
        static bool noSound = false;

        public static void LoadContent(ContentManager content)
        {
            // Only NoAudioHardwareException is caught; a missing asset or any other load error
            // reaches the caller.
            try
            {
                // Each asset is loaded once and turned into one instance, which is kept and
                // replayed rather than creating a new instance per play.
                click = content.Load<SoundEffect>("Sounds/Click").CreateInstance();
                mouseOver = content.Load<SoundEffect>("Sounds/MouseOver").CreateInstance();
                footsteps = content.Load<SoundEffect>("Sounds/Footsteps").CreateInstance();
                wallCollide = content.Load<SoundEffect>("Sounds/WallCollide").CreateInstance();
                doorOpen = content.Load<SoundEffect>("Sounds/DoorOpen").CreateInstance();
                unlock = content.Load<SoundEffect>("Sounds/Unlock").CreateInstance();
                keyDrop = content.Load<SoundEffect>("Sounds/KeyDrop").CreateInstance();
                eyeHit = content.Load<SoundEffect>("Sounds/EyeHit").CreateInstance();
                spiderHit = content.Load<SoundEffect>("Sounds/SpiderHit").CreateInstance();
                batHit = content.Load<SoundEffect>("Sounds/BatHit").CreateInstance();
                skeletonDeath = content.Load<SoundEffect>("Sounds/SkeletonDeath").CreateInstance();
                wraithDeath = content.Load<SoundEffect>("Sounds/WraithDeath").CreateInstance();
                wraithBossLaugh = content.Load<SoundEffect>("Sounds/Laugh").CreateInstance();
                heartDeath = content.Load<SoundEffect>("Sounds/HeartDeath").CreateInstance();
            }
            catch (NoAudioHardwareException)
            {
                noSound = true;
            }
        }

        public static void Click()
        {
            if (!noSound)
            {
                click.Play();
            }
        }

        public static void MouseOver()
        {
            if (!noSound)
            {
                mouseOver.Play();
            }
        }

        /// <summary>
        /// Plays only when the instance is Stopped, so calls made on every step of a walk do not
        /// restart a clip that is still running. Volume is the setting divided by ten and by the
        /// distance: SoundVolume 8 at distance 2 gives 0.8 / 2 = 0.4. Update never sets this
        /// instance's volume, so this line is its only source.
        /// </summary>
        public static void Footsteps(float distance)
        {
            if (!noSound)
            {
                if (footsteps.State == SoundState.Stopped)
                {
                    footsteps.Volume = SettingsData.SoundVolume / 10.0f / distance;
                    footsteps.Play();
                }
            }
        }

        /// <summary>
        /// Uses the same stopped-only rule and distance scaling as Footsteps. Update reassigns this
        /// instance's volume without the distance term on its next call, even while the clip is
        /// still playing.
        /// </summary>
        public static void WallCollide(float distance)
        {
            if (!noSound)
            {
                if (wallCollide.State == SoundState.Stopped)
                {
                    wallCollide.Volume = SettingsData.SoundVolume / 10.0f / distance;
                    wallCollide.Play();
                }
            }
        }

        /// <summary>
        /// Plays the door sound. Entity.Update calls this on every bump into a closed door, whether
        /// or not the entity can open it.
        /// </summary>
        public static void DoorCollide()
        {
            if (!noSound)
            {
                doorOpen.Play();
            }
        }

        public static void Unlock()
        {
            if (!noSound)
            {
                unlock.Play();
            }
        }

        public static void KeyDrop()
        {
            if (!noSound)
            {
                keyDrop.Play();
            }
        }

        public static void EyeHit()
        {
            if (!noSound)
            {
                eyeHit.Play();
            }
        }

        public static void SpiderHit()
        {
            if (!noSound)
            {
                spiderHit.Play();
            }
        }

        public static void BatHit()
        {
            if (!noSound)
            {
                batHit.Play();
            }
        }

        public static void SkeletonDeath()
        {
            if (!noSound)
            {
                skeletonDeath.Play();
            }
        }

        public static void WraithDeath()
        {
            if (!noSound)
            {
                wraithDeath.Play();
            }
        }

        public static void WraithBossLaugh()
        {
            if (!noSound)
            {
                wraithBossLaugh.Play();
            }
        }

        public static void HeartDeath()
        {
            if (!noSound)
            {
                heartDeath.Play();
            }
        }

        /// <summary>
        /// Reapplies the volume setting to every instance except footsteps, so a changed setting
        /// takes effect on the next call. It needs LoadContent to have assigned the instances
        /// first. With SoundVolume 5, most sounds get 0.5, and the skeleton death, wraith death and
        /// laugh sounds get 0.8 of that, 0.4.
        /// </summary>
        public static void Update()
        {
            if (!noSound)
            {
                click.Volume = SettingsData.SoundVolume / 10.0f;
                mouseOver.Volume = SettingsData.SoundVolume / 10.0f;
                wallCollide.Volume = SettingsData.SoundVolume / 10.0f;
                doorOpen.Volume = SettingsData.SoundVolume / 10.0f;
                unlock.Volume = SettingsData.SoundVolume / 10.0f;
                keyDrop.Volume = SettingsData.SoundVolume / 10.0f;
                eyeHit.Volume = SettingsData.SoundVolume / 10.0f;
                spiderHit.Volume = SettingsData.SoundVolume / 10.0f;
                batHit.Volume = SettingsData.SoundVolume / 10.0f;
                skeletonDeath.Volume = SettingsData.SoundVolume / 10.0f * 0.8f;
                wraithDeath.Volume = SettingsData.SoundVolume / 10.0f * 0.8f;
                wraithBossLaugh.Volume = SettingsData.SoundVolume / 10.0f * 0.8f;
                heartDeath.Volume = SettingsData.SoundVolume / 10.0f;
            }
        }
    }
}
