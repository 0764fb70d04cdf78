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
            Module1.PostPlayerEvent(player, Module1.QuitEvent);
        }

        public void SetKeys(PlayerCommand command, params Keys[] keys)
        {
            delegate*<_FFplayer._FFplayerFuncs*, SDL_Event*, int>[] handlers =
            {
                &Module1.OnStopEvent, &Module1.OnCommandEvent, &Module1.OnFirstCommandEvent, &Module1.OnSecondCommandEvent,
                &Module1.OnSetModeZero, &Module1.OnSetModeOne, &Module1.OnSetModeThree, &Module1.OnStepForward, &Module1.OnStepBackward
            };
            foreach (Keys key in keys)
            {
                Module1.BindKey(player, key, handlers[(int)command]);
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
