namespace ImageGear.ART.Forms {
    #region using
    using System.Runtime.InteropServices;
    #endregion using

    #region Sound Player class
    /// <summary>
    /// Plays a sound file, the string treated as a file path (as the Windows PlaySound call with
    /// SND_FILENAME did): through System.Media.SoundPlayer, which Mono has on every platform.
    /// </summary>
    internal class SoundPlayer {
        private const int SND_FILENAME = 0x00020000;

        [DllImport("winmm.dll", EntryPoint = "PlaySound")]
        private static extern int PlaySound(string Filename, int hMod, int dwFlags);
        public SoundPlayer() { ; }

        // Plays PCM/WAVE and waits until it ends; like PlaySound, a file that can't be played
        // only fails to sound.
        internal static void Play(string soundFile) {
            try {
                using (System.Media.SoundPlayer player = new System.Media.SoundPlayer(soundFile)) {
                    player.PlaySync();
                }
            }
            catch (System.Exception) {
            }
        }
    }
    #endregion Sound Player class
}
