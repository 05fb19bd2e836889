/*
 * Plays looping background music through MediaPlayer. loadSong loads a track, and changeSongVolume
 * applies g.cfg.musicSetting and starts playback, with any MediaPlayer failure ignored.
 * currentSong holds the loaded index, so asking for the same song again skips reloading.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using System;
using Snippets;

namespace TordeNo
{
    class Music
    {
        const float musicVolume = 0.75f;
        static string[] songList = new string[] { 
            "music/DST-10Class_2"
        };
        static int currentSong = -1;

        public static void loadSong(int nSong)
        {
            if(!Snippets.Tools.gameHasMediaPlayerControl()) return;
            // Passing -1 picks a random index in songList.
            if (nSong == -1) nSong = cpp.randBetween(0, songList.Length);
            try
            {
                if (currentSong != nSong)
                {
                    stopSong();
                    g.currentSong = Tools.safeLoadSong(songList[nSong]);
                }
            }
            catch
            {
                // A failed load leaves currentSong and the volume as they were.
                return;
            }
            changeSongVolume();
            currentSong = nSong;
        }

        public static void stopSong()
        {
            try
            {
                MediaPlayer.Stop();
            }
            catch { }
        }

        /// <summary>
        /// Starts g.currentSong only when the play position's seconds and milliseconds are both
        /// zero, so a song that is running is not restarted. noStop skips the stop that applies
        /// when musicSetting is 0 or below.
        /// </summary>
        static void playCurrentSong(bool noStop = false)
        {
            if (!Tools.gameHasMediaPlayerControl()) return;
            if ( (noStop == false) && g.cfg.musicSetting <= 0)
            {
                stopSong();
                return;
            }
            try
            {
                TimeSpan ts = MediaPlayer.PlayPosition;
                if (ts.Milliseconds == 0 && ts.Seconds == 0)
                {
                    MediaPlayer.Play(g.currentSong);
                    MediaPlayer.IsRepeating = true;
                }
            }
            catch (Exception) { }
        }

        public static void changeSongVolume()
        {
            try
            {
                // Volume is 0.75 * musicSetting * 0.334, clamped to 0..1: setting 3 gives about
                // 0.75, and setting 0 gives silence.
                float vol = Tools.clampF(musicVolume * g.cfg.musicSetting * 0.334f, 0, 1.0f);
                playCurrentSong(true);
                MediaPlayer.Volume = vol;
            }
            catch
            { }
        }
    }
}
