/*
 * Loads and plays sound effects. loadSounds fills the static SoundEffect fields, and every play
 * goes through playSfx, which skips null effects, scales volume by g.cfg.soundSetting and ignores
 * playback exceptions. playDoh and playSplat add a minimum gap in milliseconds per sound and play
 * only while g.status is FSM_PLAYING.
 */
using Microsoft.Xna.Framework.Audio;
using System;
using Snippets;

namespace TordeNo
{
    static class Sound
    {
        public static SoundEffect[] doh;

        public static SoundEffect accept;
        public static SoundEffect back;
        public static SoundEffect star;
        public static SoundEffect explosion;
        public static SoundEffect live;
        public static SoundEffect splat;
        public static SoundEffect keyTap;

        static int lastDohTime = 0;
        static int lastSplatTime = 0;

        static SoundEffect safeLoadSound(string fn)
        {
            return Tools.safeLoadSoundEffect(fn);
        }

        public static void loadSounds()
        {
            doh = new SoundEffect[9];
            for (int i = 0; i < doh.Length; i++)
            {
                doh[i] = safeLoadSound("sfx/doh" + i);
            }
            star = safeLoadSound("sfx/star");
            explosion = safeLoadSound("sfx/explosion");
            live = safeLoadSound("sfx/live");
            splat = safeLoadSound("sfx/splat");
            // accept and back reuse the explosion and splat files.
            accept = safeLoadSound("sfx/explosion");
            back = safeLoadSound("sfx/splat");
            keyTap = safeLoadSound("sfx/keyTap");
        }

        /// <summary>
        /// A new doh is allowed only after 700 ms, or after 250 ms when impulse exceeds 0.25, and
        /// only while g.cfg.dohs is on. After a doh at 1000 ms, an impulse of 0.3 can trigger the
        /// next one at 1250 ms.
        /// </summary>
        public static void playDoh(int totalMilis, float impulse)
        {
            int limitTime = 700;
            if (!g.cfg.dohs) return;
            if (g.status != FSMStatus.FSM_PLAYING) return;
            if (impulse > 0.25f) limitTime = 250;
            if (totalMilis < Sound.lastDohTime + limitTime) return;
            Sound.playSfx(Sound.doh[cpp.randBetween(0, 6)]);
            Sound.lastDohTime = totalMilis;
        }

        public static void playSplat(int totalMilis)
        {
            int limitTime = 200;
            if (g.status != FSMStatus.FSM_PLAYING) return;
            if (totalMilis < Sound.lastSplatTime + limitTime) return;
            Sound.playSfx(Sound.splat);
            Sound.lastSplatTime = totalMilis;
        }

        public static void playSfx(SoundEffect effect)
        {
            if (effect == null) return;
            // Setting 3 gives 3 * 0.334 = 1.002, which clamps to full volume 1.
            Single volume = Tools.clampF(g.cfg.soundSetting * 0.334f, 0f, 1f);
            try
            {
                effect.Play(volume, 0f, 0f);
            }
            catch { }
        }

        public static void playSfx(SoundEffect effect, float volumeModifier)
        {
            if (effect == null) return;
            // The modifier scales the setting-based volume before clamping, so setting 3 with a
            // modifier of 0.5 gives about 0.5.
            volumeModifier = Tools.clampF(g.cfg.soundSetting * 0.334f * volumeModifier, 0f, 1f);
            try
            {
                effect.Play(volumeModifier, 0f, 0f);
            }
            catch { }
        }

        public static void stopAllIngameSounds()
        { }

        public static void initSound()
        { }

        public static void updateAudio(TordeNoTime gt)
        { }
    }
}
