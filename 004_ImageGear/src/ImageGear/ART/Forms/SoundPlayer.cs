namespace ImageGear.ART.Forms {
    #region using
    using System.Runtime.InteropServices;
    #endregion using

    #region Sound Player class
    /// <summary>
    /// Plays a sound file through the Windows PlaySound call with SND_FILENAME, so the string is
    /// treated as a file path.
    /// </summary>
    internal class SoundPlayer {
        private const int SND_FILENAME = 0x00020000;

        [DllImport("winmm.dll", EntryPoint = "PlaySound")]
        private static extern int PlaySound(string Filename, int hMod, int dwFlags);
        public SoundPlayer() { ; }

        // Use Windows API to play PCM/WAVE.
        internal static void Play(string soundFile) {
            int retos = PlaySound(soundFile, 0, /*flags:*/SND_FILENAME);
        }
    }
    #endregion Sound Player class
}
