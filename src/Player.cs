using System;
using System.IO;
using System.Windows.Forms;

namespace ffmodule
{
    // What a key can be bound to.
    public enum PlayerCommand
    {
        Stop,
        Pause,
        FullScreen,
        OriginalSize,
        NextVideo,
        NextAudio,
        NextSubtitle,
        NextChapter,
        PreviousChapter
    }

    // Plays media in an SDL window. Play returns when the player stops: at the end, by its stop
    // key, when the window closes or when Stop is called from another thread.
    public sealed unsafe class Player : IDisposable
    {
        private _FFplayer* player = Module1.CreatePlayer();

        // The font that subtitles are drawn with.
        public static string FontPath
        {
            get { return Module1.subtitleFontPath; }
            set { Module1.subtitleFontPath = value; }
        }

        // Where the player writes its messages.
        public TextWriter Log
        {
            set { Module1.SetTextWriter(&player->log, value); }
        }

        public void Play(Stream stream, string name)
        {
            int ret = Module1.PlayStream(player, stream, name);
            if (ret < 0)
            {
                throw new IOException(name + ": " + Module1.ErrorText(ret));
            }
        }

        public void Stop()
        {
            // A quit posted while nothing plays would end the next Play at once.
            if (player != null && player->stopped == 0)
            {
                Module1.PostPlayerEvent(player, Module1.QuitEvent);
            }
        }

        public void SetKeys(PlayerCommand command, params Keys[] keys)
        {
            delegate*<_FFplayer._FFplayerFuncs*, SDL_Event*, int> handler = command switch
            {
                PlayerCommand.Stop => &Module1.OnStopEvent,
                PlayerCommand.Pause => &Module1.OnCommandEvent,
                PlayerCommand.FullScreen => &Module1.OnFirstCommandEvent,
                PlayerCommand.OriginalSize => &Module1.OnSecondCommandEvent,
                PlayerCommand.NextVideo => &Module1.OnSetModeZero,
                PlayerCommand.NextAudio => &Module1.OnSetModeOne,
                PlayerCommand.NextSubtitle => &Module1.OnSetModeThree,
                PlayerCommand.NextChapter => &Module1.OnStepForward,
                _ => &Module1.OnStepBackward
            };
            foreach (Keys key in keys)
            {
                Module1.BindKey(player, key, handler);
            }
        }

        public void Dispose()
        {
            if (player != null)
            {
                Module1.DeletePlayer(player);
                player = null;
            }
        }
    }
}
