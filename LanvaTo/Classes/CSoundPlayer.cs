/*
 * Plays one of three fixed WAV clips, either blocking or in the background, through a single
 * shared SoundPlayer. Both play methods map the type to a path, then stop and dispose any clip
 * still held, then start the new one.
 */
using System.IO;
using System.Media;
using System.Windows;
using System.Windows.Threading;

namespace LanvaTo.Classes
{
    class CSoundPlayer
    {
        private static SoundPlayer audioPlayer = null;

        private static string encourage_applause = "Audios/applause.wav";
        private static string encourage_wrong = "Audios/uhoh.wav";
        private static string encourage_uawesome = "Audios/uawesome.wav";

        private static string GetEncourageAudio(int type)
        {
            // Types other than 0, 1 or 2 leave this empty, and the play methods treat an empty
            // path as failure.
            string filePath = "";

            switch (type)
            {
                case 0:
                    {
                        filePath = encourage_applause;
                    } break;
                case 1:
                    {
                        filePath = encourage_wrong;
                    } break;
                case 2:
                    {
                        filePath = encourage_uawesome;
                    } break;
            }

            return filePath;
        }

        private static void ReleaseAudioPlayer()
        {
            if (audioPlayer != null)
            {
                audioPlayer.Stop();
                audioPlayer.Dispose();
                audioPlayer = null;
            }
        }
        
        public static bool PlaySyncCountAudio(int type)
        {
            string wavPath = GetEncourageAudio(type);
            // The relative path resolves against the process's current directory. A missing file
            // returns false without touching the clip already playing.
            if(wavPath != "" && File.Exists(wavPath) == true)
            {
                ReleaseAudioPlayer();
                audioPlayer = new SoundPlayer(wavPath);
                // Blocks the calling thread until the clip ends, whereas PlayCountAudio returns at
                // once.
                audioPlayer.PlaySync();
                return true;
            }else{
                return false;
            }
        }

        public static bool PlayCountAudio(int type)
        {
            string wavPath = GetEncourageAudio(type);
            if (wavPath != "" && File.Exists(wavPath) == true)
            {
                ReleaseAudioPlayer();
                audioPlayer = new SoundPlayer(wavPath);
                audioPlayer.Play();
                return true;
            }else{
                return false;
            }
        }
        
    }
}
