namespace lanteNex.SenseUI
{
    public class SoundPlayer
    {
        /// <summary>
        /// Plays a WAV file without Windows Media Player.
        /// </summary>
        public void PlaySound(string file)
        {
            using (System.Media.SoundPlayer player = new System.Media.SoundPlayer(file))
            {
                player.PlaySync();
            }
        }
    }
}
