/*
 * Exercises the player on the six-second test media in three ways. Some tests call its event
 * handlers directly on an opened player. Others run PlayStream on a background thread and either
 * watch its state or push SDL key events from the test thread. The last ones go through the Player
 * class with its Play, Stop, SetKeys and Log members.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ffmodule;
using Xunit;

public unsafe class PlayerTests
{
    /// <summary>
    /// Calls a handler with the player's function table and an empty event and returns the
    /// handler's result; the tests below expect 0 to go on, 1 after a stop and -1 to quit.
    /// </summary>
    private static int Send(_FFplayer* p, delegate*<_FFplayer._FFplayerFuncs*, SDL_Event*, int> handler)
    {
        SDL_Event e = default;
        return handler(&p->funcs, &e);
    }

    private static void PushKey(Keys key)
    {
        SDL_Event e = default;
        // 0x300 is SDL's key-down event type.
        e.type = 0x300u;
        e.keySym = Module1.ToSdlKeycode(key);
        Module1.SDL_PushEvent(&e);
    }

    [Fact]
    public void HandlersActOnAnOpenedPlayer()
    {
        _FFplayer* p = Module1.CreatePlayer();
        using (Stream stream = File.OpenRead(Media.File))
        {
            Assert.Equal(0, Module1.OpenPlayer(p, stream, "test.mkv"));
            // The media's streams are video 0, sound 1 and 2, and subtitle 3. Opening picks sound
            // 1, and OnSetModeOne steps to 2 and then wraps back to 1.
            Assert.Equal(1, p->audioStream);
            Assert.Equal(0, Send(p, &Module1.OnSetModeOne));
            Assert.Equal(2, p->audioStream);
            Assert.True(p->audioCodec != null);
            Send(p, &Module1.OnSetModeOne);
            Assert.Equal(1, p->audioStream);
            Send(p, &Module1.OnSetModeZero);
            Send(p, &Module1.OnSetModeThree);
            Assert.Equal(0, p->videoStream);
            Assert.Equal(3, p->subtitleStream);
            // Stepping forward seeks to the second chapter at 1.5 s, which is 1500000 in
            // microseconds, and stepping back returns to the first chapter at 0.
            Send(p, &Module1.OnStepForward);
            Assert.Equal(1, p->seekRequest);
            Assert.Equal(1500000L, p->seekTarget);
            Send(p, &Module1.OnStepBackward);
            Assert.Equal(0L, p->seekTarget);
            Send(p, &Module1.OnCommandEvent);
            Assert.Equal(1, p->paused);
            double clock = Module1.GetClock(p);
            Thread.Sleep(50);
            Assert.Equal(clock, Module1.GetClock(p));
            Send(p, &Module1.OnCommandEvent);
            Assert.Equal(0, p->paused);
            Send(p, &Module1.OnFirstCommandEvent);
            Assert.Equal(1, p->screen->fullScreen);
            Send(p, &Module1.OnFirstCommandEvent);
            // After the window is shrunk to 100 by 80, OnSecondCommandEvent gives it back the
            // video's 320 by 240.
            Module1.SDL_SetWindowSize(p->screen->window, 100, 80);
            Send(p, &Module1.OnSecondCommandEvent);
            int width, height;
            Module1.SDL_GetWindowSize(p->screen->window, &width, &height);
            Assert.Equal(320, width);
            Assert.Equal(240, height);
            Assert.Equal(0, Send(p, &Module1.OnIgnoredEvent));
            // OnStopEvent closes the format, screen, input and sound device; OnStopAndQuitEvent
            // still returns -1 with nothing open.
            Assert.Equal(1, Send(p, &Module1.OnStopEvent));
            Assert.True(p->format == null && p->screen == null && p->input == null && p->audioDevice == 0);
            Assert.Equal(-1, Send(p, &Module1.OnStopAndQuitEvent));
        }
        Module1.DeletePlayer(p);
    }

    [Fact]
    public void PlaysToItsEndWithPicturesSoundAndSubtitle()
    {
        // The old sound file is removed so that the bytes read at the end come from this play
        // alone.
        File.Delete(Media.SoundFile);
        _FFplayer* p = Module1.CreatePlayer();
        bool pictureShown = false, subtitleDrawn = false;
        using (Stream stream = File.OpenRead(Media.File))
        {
            Thread play = new Thread(() => Module1.PlayStream(p, stream, "test.mkv"));
            Stopwatch time = Stopwatch.StartNew();
            play.Start();
            // Every 20 ms while play runs, the screen texture and the front subtitle are sampled
            // under the player's mutex. The srt's italic tags must be gone from the drawn text.
            while (play.IsAlive)
            {
                Module1.SDL_LockMutex(p->mutex);
                pictureShown |= p->screen != null && p->screen->texture != null && p->screen->textureWidth == 320;
                SubtitlePicture* subtitle = (SubtitlePicture*)Module1.ListFront((void**)&p->subtitles);
                subtitleDrawn |= subtitle != null && subtitle->texture != null && Module1.Utf8String(subtitle->text) == "Hello subtitle";
                Module1.SDL_UnlockMutex(p->mutex);
                Thread.Sleep(20);
            }
            // The 6-second file must play in real time: at least 5.5 s, and no more than 15 s.
            Assert.InRange(time.Elapsed.TotalSeconds, 5.5, 15.0);
        }
        Module1.DeletePlayer(p);
        Assert.True(pictureShown);
        Assert.True(subtitleDrawn);
        byte[] sound = File.ReadAllBytes(Media.SoundFile);
        Assert.Contains(sound, b => b != 0);
    }

    // A seek lands on the key frame at 0 s; playing goes on from the target all the same.
    [Fact]
    public void ASoundSwitchAndAChapterStepKeepToThePlayingPosition()
    {
        _FFplayer* p = Module1.CreatePlayer();
        using (Stream stream = File.OpenRead(Media.File))
        {
            Thread play = new Thread(() => Module1.PlayStream(p, stream, "test.mkv"));
            play.Start();
            Thread.Sleep(500);
            double clock = Module1.GetClock(p);
            Stopwatch time = Stopwatch.StartNew();
            // The read thread is seconds ahead of what plays.
            PushKey(Keys.A);
            Thread.Sleep(500);
            double switched = Module1.GetClock(p);
            PushKey(Keys.Prior);
            Thread.Sleep(500);
            double stepped = Module1.GetClock(p), shown = p->picture.pts;
            Module1.PostPlayerEvent(p, Module1.QuitEvent);
            play.Join();
            // The sound switch may move the clock no further than the time that passed plus one
            // second, even though more has been read ahead. The chapter step must land near the
            // 1.5 s start, both for the clock and for the picture shown.
            Assert.True(switched < clock + time.Elapsed.TotalSeconds + 1.0);
            Assert.InRange(stepped, 1.4, 3.0);
            Assert.InRange(shown, 1.4, 3.0);
        }
        Module1.DeletePlayer(p);
    }

    // Plays a file and says whether it ended by itself within the time; if not, it is stopped.
    private static bool PlaysToItsEnd(string media, double seconds, Action during)
    {
        _FFplayer* p = Module1.CreatePlayer();
        bool ended;
        using (Stream stream = File.OpenRead(media))
        {
            Thread play = new Thread(() => Module1.PlayStream(p, stream, Path.GetFileName(media)));
            play.Start();
            // The Join limit counts from when during returns, not from the start of play.
            during();
            ended = play.Join(TimeSpan.FromSeconds(seconds));
            if (!ended)
            {
                // A play still running at the limit is ended with a quit event and waited for
                // before the player is deleted.
                Module1.PostPlayerEvent(p, Module1.QuitEvent);
                play.Join();
            }
        }
        Module1.DeletePlayer(p);
        return ended;
    }

    // A stream without a decoder (an unknown codec tag) must not fill the queue and stall the other.
    [Fact]
    public void AStreamWithoutADecoderIsReadPast()
    {
        // The video tagged ABCD, at 100 frames a second, has no decoder, yet the sound must still
        // play and the run must end within 10 s. The second file does the same with the sound
        // tagged ABCD.
        string video = Media.Make("unknown-video.nut", "-f lavfi -i testsrc=size=32x32:rate=100:duration=3 -f lavfi -i sine=duration=3 -c:v mpeg4 -tag:v ABCD -strict -1 -c:a aac");
        Assert.True(PlaysToItsEnd(video, 10.0, () => { }));
        string sound = Media.Make("unknown-sound.nut", "-f lavfi -i testsrc=size=32x32:rate=25:duration=3 -f lavfi -i sine=sample_rate=96000:duration=3 -c:v mpeg4 -c:a aac -tag:a ABCD -strict -1");
        Assert.True(PlaysToItsEnd(sound, 10.0, () => { }));
    }

    // Without a sound device there is no sound stream to switch to; play still ends.
    [Fact]
    public void ASoundSwitchWithoutASoundDeviceLetsPlayEnd()
    {
        // The disk driver cannot write to a folder, so the device does not open.
        Environment.SetEnvironmentVariable("SDL_DISKAUDIOFILE", Media.Folder);
        try
        {
            // The A key is pushed 0.5 s in, and play must still end within 12 s. The finally block
            // points the disk driver back at the sound file.
            Assert.True(PlaysToItsEnd(Media.File, 12.0, () =>
            {
                Thread.Sleep(500);
                PushKey(Keys.A);
            }));
        }
        finally
        {
            Environment.SetEnvironmentVariable("SDL_DISKAUDIOFILE", Media.SoundFile);
        }
    }

    [Fact]
    public void ABoundKeyRunsItsHandler()
    {
        using (Player player = new Player())
        using (Stream stream = File.OpenRead(Media.File))
        {
            // Q is bound to Stop and pushed 0.5 s in, so Play must return within 2 s, long before
            // the file ends.
            player.SetKeys(PlayerCommand.Stop, Keys.Q);
            Stopwatch time = Stopwatch.StartNew();
            new Thread(() =>
            {
                Thread.Sleep(500);
                PushKey(Keys.Q);
            }).Start();
            player.Play(stream, "test.mkv");
            Assert.True(time.Elapsed.TotalSeconds < 2.0);
        }
    }

    [Fact]
    public void StopFromAnotherThreadEndsPlay()
    {
        using (Player player = new Player())
        using (Stream stream = File.OpenRead(Media.File))
        {
            // A stop while nothing plays does not end the next Play.
            player.Stop();
            // Play must last at least 0.4 s, which shows the earlier Stop had no effect, and must
            // end by 2 s after the Stop sent at 0.5 s.
            Stopwatch time = Stopwatch.StartNew();
            new Thread(() =>
            {
                Thread.Sleep(500);
                player.Stop();
            }).Start();
            player.Play(stream, "test.mkv");
            Assert.InRange(time.Elapsed.TotalSeconds, 0.4, 2.0);
        }
    }

    [Fact]
    public void ABadStreamIsAnError()
    {
        StringWriter log = new StringWriter();
        using (Player player = new Player())
        {
            player.Log = log;
            // 4096 zero bytes are not media, so Play throws IOException and writes a log line that
            // starts with the given name.
            Assert.Throws<IOException>(() => player.Play(new MemoryStream(new byte[4096]), "bad.mkv"));
        }
        Assert.StartsWith("bad.mkv: ", log.ToString());
    }
}
