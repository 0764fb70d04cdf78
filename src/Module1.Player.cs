/*
 * Creates and tears down the player, opens a .NET Stream as FFmpeg input through a custom AVIO
 * context, chooses the best video, audio and subtitle streams, and builds the SDL window and audio
 * device. CreatePlayer makes a stopped player with its mutex, condition, empty queues and key
 * bindings. OpenPlayer fills in the media state, and acj releases it again, first stopping and
 * joining the threads so nothing they use is freed under them. The stream, chapter, pause and
 * window commands only change player fields or set a seek request, which the read thread carries
 * out.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

// The player: its creation, the opening of a media stream, its commands and the destructors of
// the objects it holds.
internal unsafe partial class Module1
{
    internal const uint SDL_INIT_VIDEO = 0x20u;
    internal const uint SDL_INIT_AUDIO = 0x10u;
    internal const uint SDL_INIT_EVENTS = 0x4000u;
    /// <summary>
    /// The error codes the module compares FFmpeg's results against. AVERROR_EAGAIN from a decoder
    /// means it wants another packet. AVERROR_INVALIDDATA also serves as the player's own failure
    /// when there is no decoder or no renderer.
    /// </summary>
    internal const int AVERROR_EOF = -541478725;
    internal const int AVERROR_EAGAIN = -11;
    internal const int AVERROR_INVALIDDATA = -1094995529;
    /// <summary>
    /// Microseconds. seekTarget and the chapter positions use this unit, so a clock of 2.5 s
    /// becomes 2500000.
    /// </summary>
    internal const long AV_TIME_BASE = 1000000L;

    // Media players share SDL; the module lock guards the count.
    internal static int players;

    // The font that subtitles are drawn with.
    internal static string subtitleFontPath = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

    /// <summary>
    /// The delegates live in static fields so they are not collected while FFmpeg still holds
    /// function pointers made from them.
    /// </summary>
    internal static readonly ReadPacketFunction readPacket = ReadStreamPacket;

    internal static readonly SeekFunction seekStream = SeekStream;

    /// <summary>
    /// EnterPlayer here is paired with LeavePlayer at the end of DeletePlayer.
    /// </summary>
    internal static _FFplayer* CreatePlayer()
    {
        EnterPlayer();
        // The block is zeroed at once. Every pointer starts null and every count at 0, which the
        // null checks in acj depend on.
        _FFplayer* p = (_FFplayer*)@new((ulong)sizeof(_FFplayer));
        *p = default;
        // The handlers receive only funcs, and this back pointer lets them reach the player.
        p->funcs.player = (long)p;
        // A new player is stopped until OpenPlayer clears the flag, so acj and the thread loops
        // treat it as idle.
        p->stopped = 1;
        InitTextWriterHandle(&p->log);
        p->mutex = SDL_CreateMutex();
        p->cond = SDL_CreateCond();
        // The node sizes given here (40 for packets, 48 for subtitles) must match those used by
        // every push and pop on the same list.
        ListInit((void**)&p->videoPackets, 40uL);
        ListInit((void**)&p->audioPackets, 40uL);
        ListInit((void**)&p->subtitles, 48uL);
        // The default key bindings, given as Windows Forms keys.
        BindKey(p, Keys.Escape, &OnStopEvent);
        BindKey(p, Keys.Space, &OnCommandEvent);
        BindKey(p, Keys.F, &OnFirstCommandEvent);
        BindKey(p, Keys.O, &OnSecondCommandEvent);
        BindKey(p, Keys.V, &OnSetModeZero);
        BindKey(p, Keys.A, &OnSetModeOne);
        BindKey(p, Keys.T, &OnSetModeThree);
        // Prior and Next are the Page Up and Page Down keys.
        BindKey(p, Keys.Prior, &OnStepForward);
        BindKey(p, Keys.Next, &OnStepBackward);
        return p;
    }

    internal static void BindKey(_FFplayer* p, Keys key, delegate*<_FFplayer._FFplayerFuncs*, SDL_Event*, int> handler)
    {
        // SetKeyHandler keeps one handler a keycode, so binding a key again replaces its handler.
        SetKeyHandler(&p->keys._Mypair, ToSdlKeycode(key), handler);
    }

    internal static void DeletePlayer(_FFplayer* p)
    {
        // Stopping first joins the threads before the queues, mutex and condition they use are
        // destroyed.
        acj((long)p);
        DestroySecondList(&p->videoPackets);
        DestroySecondList(&p->audioPackets);
        DestroyFifthList(&p->subtitles);
        DestroyTree(&p->keys);
        FreeTextWriterHandle(&p->log);
        SDL_DestroyCond(p->cond);
        SDL_DestroyMutex(p->mutex);
        delete(p, (ulong)sizeof(_FFplayer));
        LeavePlayer();
    }

    internal static void Log(_FFplayer* p, string message)
    {
        // With no writer set, the message is dropped.
        GetTextWriter(&p->log)?.WriteLine(message);
    }

    // Opens a media stream: its input, the best stream of each kind with its decoder, the window
    // and the audio device (paused until playback starts). A negative result is FFmpeg's error.
    internal static int OpenPlayer(_FFplayer* p, Stream stream, string name)
    {
        // Releases any earlier media, so a player can open one stream after another.
        acj((long)p);
        p->seekTarget = p->stopped = p->paused = p->eof = p->seekRequest = 0;
        p->videoDone = p->audioDone = p->quitPosted = 0;
        p->clockBase = 0.0;
        p->clockTime = av_gettime();
        // The stream wrapper is kept in p->input even if opening fails, so acj releases it.
        p->input = NewStream(stream);
        AVFormatContext* format = avformat_alloc_context();
        // With pb set beforehand, FFmpeg reads through ReadStreamPacket instead of opening the
        // url. The name only labels the input and titles the window.
        format->pb = p->input->avio;
        sbyte* url = NewUtf8(name);
        int ret = avformat_open_input(&format, url, null, null);
        if (ret >= 0)
        {
            // p->format is set only after a successful open, so acj never closes a context that
            // failed to open.
            p->format = format;
            ret = avformat_find_stream_info(format, null);
        }
        if (ret >= 0)
        {
            // Each search passes a related stream: audio near the chosen video, subtitles near the
            // audio, or else near the video. A kind with no stream gets a negative index, for
            // which OpenCodec returns null.
            p->videoStream = av_find_best_stream(format, AVMediaType.AVMEDIA_TYPE_VIDEO, -1, -1, null, 0);
            p->audioStream = av_find_best_stream(format, AVMediaType.AVMEDIA_TYPE_AUDIO, -1, p->videoStream, null, 0);
            p->subtitleStream = av_find_best_stream(format, AVMediaType.AVMEDIA_TYPE_SUBTITLE, -1, p->audioStream >= 0 ? p->audioStream : p->videoStream, null, 0);
            p->videoCodec = OpenCodec(p, p->videoStream);
            p->audioCodec = OpenCodec(p, p->audioStream);
            p->subtitleCodec = OpenCodec(p, p->subtitleStream);
            // Subtitles alone cannot be played; at least a video or an audio decoder is needed.
            ret = p->videoCodec == null && p->audioCodec == null ? AVERROR_INVALIDDATA : 0;
        }
        if (ret >= 0)
        {
            AVCodecParameters* video = p->videoCodec != null ? format->streams[p->videoStream]->codecpar : null;
            // Audio-only media gets a 640 × 360 window.
            p->screen = NewScreen(url, video != null ? video->width : 640, video != null ? video->height : 360);
            // The screen object is always made, but only a missing renderer counts as failure; a
            // missing font only leaves subtitles undrawn.
            ret = p->screen->renderer == null ? AVERROR_INVALIDDATA : 0;
        }
        av_free(url);
        if (ret >= 0 && p->audioCodec != null)
        {
            // The audio device opens only after the window succeeds. It stays paused until
            // PlayStream starts it.
            OpenAudio(p, format->streams[p->audioStream]->codecpar);
        }
        if (ret < 0)
        {
            Log(p, name + ": " + ErrorText(ret));
            // A failed open releases whatever was made, leaving the player stopped as before.
            acj((long)p);
        }
        return ret;
    }

    internal static string ErrorText(int error)
    {
        // av_strerror writes a text of at most 256 bytes, ending in a zero byte, into this buffer.
        sbyte* text = stackalloc sbyte[256];
        av_strerror(error, text, 256uL);
        return new string(text);
    }

    internal static AVCodecContext* OpenCodec(_FFplayer* p, int index)
    {
        if (index < 0)
        {
            return null;
        }
        AVCodecParameters* parameters = p->format->streams[index]->codecpar;
        AVCodec* codec = avcodec_find_decoder(parameters->codec_id);
        AVCodecContext* context = codec == null ? null : avcodec_alloc_context3(codec);
        // If the parameters cannot be copied or the decoder cannot open, the context is freed and
        // set to null. The caller then treats the stream as having no decoder.
        if (context != null && (avcodec_parameters_to_context(context, parameters) < 0 || avcodec_open2(context, codec, null) < 0))
        {
            avcodec_free_context(&context);
        }
        return context;
    }

    internal static _Stream* NewStream(Stream stream)
    {
        _Stream* s = (_Stream*)@new(40uL);
        *s = default;
        InitStreamHandle(&s->stream);
        SetStream(&s->stream, stream);
        // FFmpeg gets a 64 KiB buffer. A seek callback is given only for seekable streams, so
        // FFmpeg cannot seek input that cannot.
        s->buffer.buffer = (byte*)av_malloc(65536uL);
        s->avio = avio_alloc_context(s->buffer.buffer, 65536, 0, s, readPacket, null, stream.CanSeek ? seekStream : null);
        return s;
    }

    internal static int ReadStreamPacket(void* opaque, byte* buffer, int size)
    {
        // The bytes pass through a managed array of the requested size. A read of 0 bytes is
        // reported as AVERROR_EOF, which ends av_read_frame's input.
        byte[] data = new byte[size];
        int count = GetStream(&((_Stream*)opaque)->stream).Read(data, 0, size);
        Marshal.Copy(data, 0, (IntPtr)buffer, count);
        return count == 0 ? AVERROR_EOF : count;
    }

    internal static long SeekStream(void* opaque, long offset, int whence)
    {
        // Masking with 3 keeps SEEK_SET, SEEK_CUR or SEEK_END, whose values 0, 1 and 2 equal
        // SeekOrigin's Begin, Current and End.
        Stream stream = GetStream(&((_Stream*)opaque)->stream);
        // AVSEEK_SIZE asks for the size alone.
        return whence == 0x10000 ? stream.Length : stream.Seek(offset, (SeekOrigin)(whence & 3));
    }

    internal static SDLScreen* NewScreen(sbyte* title, int width, int height)
    {
        // Zeroed so any part that fails to open stays null for the checks in DrawSubtitle and aoq.
        SDLScreen* s = (SDLScreen*)@new(160uL);
        *s = default;
        s->videoWidth = width;
        s->videoHeight = height;
        // Centred, resizable.
        s->window = SDL_CreateWindow(title, 0x2FFF0000, 0x2FFF0000, width, height, 0x20u);
        s->renderer = s->window == null ? null : SDL_CreateRenderer(s->window, -1, 0u);
        sbyte* font = NewUtf8(subtitleFontPath);
        // A failed open leaves font null.
        s->font = TTF_OpenFont(font, 24);
        av_free(font);
        return s;
    }

    internal static void OpenAudio(_FFplayer* p, AVCodecParameters* parameters)
    {
        SDL_AudioSpec wanted = default;
        wanted.freq = parameters->sample_rate;
        // The same format value that FillAudio passes to SDL_MixAudioFormat.
        wanted.format = 0x8010;
        // At most two channels are asked for. A six-channel source gets 2, and the resampler in
        // DecodeAudio downmixes to that.
        wanted.channels = (byte)Math.Min(parameters->channels, 2);
        wanted.samples = 1024;
        wanted.callback = Marshal.GetFunctionPointerForDelegate(audioCallback).ToPointer();
        wanted.userdata = p;
        // With no changes allowed, SDL converts to the wanted spec, so the requested rate and
        // channel count are the ones the callback must fill.
        p->audioDevice = SDL_OpenAudioDevice(null, 0, &wanted, null, 0);
        p->audioRate = wanted.freq;
        p->audioChannels = wanted.channels;
        if (p->audioDevice == 0)
        {
            // Without a device the sound stream is left alone, so its packets do not pile up.
            Log(p, new string(SDL_GetError()));
            // The decoder is dropped and the index set to −1, so the read thread frees that
            // stream's packets instead of queueing them.
            avcodec_free_context(&p->audioCodec);
            p->audioStream = -1;
        }
    }

    // UTF-8 copy of a string, to be freed with av_free.
    internal static sbyte* NewUtf8(string text)
    {
        // The appended "\0" gives C code its terminator, so "é" becomes 3 bytes.
        byte[] bytes = Encoding.UTF8.GetBytes(text + "\0");
        sbyte* copy = (sbyte*)av_malloc((ulong)bytes.Length);
        Marshal.Copy(bytes, 0, (IntPtr)copy, bytes.Length);
        return copy;
    }

    // Stop: playback ends and what the player opened is released.
    internal static void acj(long player)
    {
        // Each step is a no-op on what is already released, so stopping twice is harmless.
        _FFplayer* p = (_FFplayer*)player;
        // Setting stopped first makes the read and video loops end at their next check.
        p->stopped = 1;
        // The audio callback takes the player's mutex, so the device closes before it is taken.
        if (p->audioDevice != 0)
        {
            SDL_CloseAudioDevice(p->audioDevice);
            p->audioDevice = 0;
        }
        // The signal under the mutex wakes a video thread waiting on the condition so it sees
        // stopped.
        SDL_LockMutex(p->mutex);
        SDL_CondSignal(p->cond);
        SDL_UnlockMutex(p->mutex);
        if (p->readThread != null)
        {
            // Both threads are joined before the codecs, queues and buffers they use are freed.
            SDL_WaitThread(p->readThread, null);
            p->readThread = null;
        }
        if (p->videoThread != null)
        {
            SDL_WaitThread(p->videoThread, null);
            p->videoThread = null;
        }
        // avcodec_free_context sets each pointer to null, so a second stop finds nothing to free.
        avcodec_free_context(&p->videoCodec);
        avcodec_free_context(&p->audioCodec);
        avcodec_free_context(&p->subtitleCodec);
        FlushQueues(p);
        DestroyVideoPicture(&p->picture);
        sws_freeContext(p->sws);
        p->sws = null;
        swr_free(&p->swr);
        av_freep(&p->audioBuffer);
        // Zeroing capacity makes DecodeAudio allocate a new buffer the next time.
        p->audioBufferSize = p->audioBufferIndex = p->audioBufferCapacity = 0;
        if (p->screen != null)
        {
            DeleteSDLScreen(p->screen, 1u);
            p->screen = null;
        }
        // avformat_close_input sets p->format to null, which the commands test before using the
        // media.
        avformat_close_input(&p->format);
        if (p->input != null)
        {
            DeleteStream(p->input, 1u);
            p->input = null;
        }
        // −1 matches no packet's stream_index, so no queue or decoder is chosen.
        p->videoStream = p->audioStream = p->subtitleStream = -1;
    }

    // Empties the packet queues and the subtitles.
    internal static void FlushQueues(_FFplayer* p)
    {
        FlushPackets((void**)&p->videoPackets);
        FlushPackets((void**)&p->audioPackets);
        SubtitlePicture* subtitle;
        while ((subtitle = (SubtitlePicture*)ListPopFront((void**)&p->subtitles, 48uL)) != null)
        {
            DeleteSubtitlePicture(subtitle, 1u);
        }
    }

    internal static void FreePacket(AVPacket* packet)
    {
        if (packet != null)
        {
            // Unreferences the packet's data, then frees the struct that ReadThread allocated with
            // av_mallocz.
            av_packet_unref(packet);
            av_free(packet);
        }
    }

    // Switches to the next stream of a type (0 video, 1 audio, 3 subtitle), wrapping round,
    // within the video's program where the media has programs.
    internal static void adq(long player, int type)
    {
        _FFplayer* p = (_FFplayer*)player;
        // Without a sound device no sound stream is played, so there is none to switch to.
        if (p->format == null || (type == 1 && p->audioDevice == 0))
        {
            return;
        }
        // The type doubles as the AVMediaType value compared with codec_type. The two pointers
        // select the player's index and decoder fields for that kind.
        int* current = type == 0 ? &p->videoStream : type == 1 ? &p->audioStream : &p->subtitleStream;
        AVCodecContext** codec = type == 0 ? &p->videoCodec : type == 1 ? &p->audioCodec : &p->subtitleCodec;
        // Without a video stream or a program, every stream of the file is a candidate.
        AVProgram* program = p->videoStream >= 0 ? av_find_program_from_stream(p->format, null, p->videoStream) : null;
        int count = program != null ? (int)program->nb_stream_indexes : (int)p->format->nb_streams;
        // start becomes the position of the current stream. When the current index is −1 it stays
        // −1, and the search begins at position 0.
        int start = -1;
        for (int i = 0; i < count; i++)
        {
            if ((program != null ? (int)program->stream_index[i] : i) == *current)
            {
                start = i;
            }
        }
        // The search walks count positions round from start. With count 4 and start 2 it checks 3,
        // 0, 1 and then 2, which is the current stream and so skipped.
        for (int step = 1; step <= count; step++)
        {
            int index = program != null ? (int)program->stream_index[(start + step) % count] : (start + step) % count;
            if ((int)p->format->streams[index]->codecpar->codec_type == type && index != *current)
            {
                // The lock keeps the threads away from the decoder while it is replaced.
                SDL_LockMutex(p->mutex);
                // The new decoder may be null if none can be opened; the threads then treat this
                // kind as absent.
                avcodec_free_context(codec);
                *codec = OpenCodec(p, index);
                *current = index;
                if (type == 0)
                {
                    FlushPackets((void**)&p->videoPackets);
                }
                else if (type == 1)
                {
                    FlushPackets((void**)&p->audioPackets);
                    swr_free(&p->swr);
                    // Marking the buffer as used up makes the next callback decode from the new
                    // stream.
                    p->audioBufferIndex = p->audioBufferSize;
                }
                // The read thread seeks to what plays, so the new stream starts there from a key frame.
                p->seekTarget = (long)(GetClock(p) * AV_TIME_BASE);
                // Other threads read this without the lock and act on it in their next loop.
                p->seekRequest = 1;
                SDL_CondSignal(p->cond);
                SDL_UnlockMutex(p->mutex);
                return;
            }
        }
    }

    internal static void FlushPackets(void** queue)
    {
        AVPacket* packet;
        while ((packet = (AVPacket*)ListPopFront(queue, 40uL)) != null)
        {
            FreePacket(packet);
        }
    }

    // Steps to the start of the next (+1) or previous (-1) chapter; the read thread seeks.
    internal static void ads(long player, int step)
    {
        _FFplayer* p = (_FFplayer*)player;
        if (p->format == null || p->format->nb_chapters == 0)
        {
            return;
        }
        // The clock in microseconds, so 75.5 s gives 75500000.
        long position = (long)(GetClock(p) * AV_TIME_BASE);
        int chapter = 0;
        // Finds the last chapter whose start is not after the position. Before the first chapter
        // it stays at 0.
        for (int i = 0; i < p->format->nb_chapters; i++)
        {
            AVChapter* c = p->format->chapters[i];
            if (av_compare_ts(position, new AVRational { num = 1, den = (int)AV_TIME_BASE }, c->start, c->time_base) >= 0)
            {
                chapter = i;
            }
        }
        // A step of −1 from chapter 0 restarts chapter 0; a step past the last chapter does
        // nothing.
        chapter = Math.Max(chapter + step, 0);
        if (chapter >= p->format->nb_chapters)
        {
            return;
        }
        AVChapter* target = p->format->chapters[chapter];
        // Rescales the start to microseconds, so 90000 at 1/90000 becomes 1000000.
        p->seekTarget = av_rescale_q(target->start, target->time_base, new AVRational { num = 1, den = (int)AV_TIME_BASE });
        p->seekRequest = 1;
    }

    // Pause or resume; the clock stands still while paused.
    internal static void aec(long player)
    {
        _FFplayer* p = (_FFplayer*)player;
        // Captures the clock before the flag changes. On resume, resetting clockTime keeps the
        // paused time out of the clock.
        p->clockBase = GetClock(p);
        p->clockTime = av_gettime();
        p->paused ^= 1;
        if (p->audioDevice != 0)
        {
            // The device is paused with the same value, so no callbacks come while paused.
            SDL_PauseAudioDevice(p->audioDevice, p->paused);
        }
    }

    // Full screen on or off.
    internal static void aed(long player)
    {
        SDLScreen* s = ((_FFplayer*)player)->screen;
        if (s != null)
        {
            // The flag alternates between SDL_WINDOW_FULLSCREEN_DESKTOP and windowed mode.
            s->fullScreen ^= 1;
            // SDL_WINDOW_FULLSCREEN_DESKTOP
            SDL_SetWindowFullscreen(s->window, s->fullScreen != 0 ? 0x1001u : 0u);
        }
    }

    // The window back to the video's own size.
    internal static void aeg(long player)
    {
        SDLScreen* s = ((_FFplayer*)player)->screen;
        if (s != null)
        {
            // videoWidth and videoHeight are the sizes the window was created with.
            SDL_SetWindowSize(s->window, s->videoWidth, s->videoHeight);
        }
    }

    internal static void abp(VideoPicture* p)
    {
        // av_freep frees the BGRA pixels from av_image_alloc and sets the pointer to null, so
        // calling it twice is harmless.
        av_freep(&p->data);
        p->ready = 0;
    }

    internal static void aoq(SDLScreen* p)
    {
        // The texture and renderer are destroyed before the window they belong to.
        if (p->texture != null)
        {
            SDL_DestroyTexture(p->texture);
        }
        if (p->font != null)
        {
            TTF_CloseFont(p->font);
        }
        if (p->renderer != null)
        {
            SDL_DestroyRenderer(p->renderer);
        }
        if (p->window != null)
        {
            SDL_DestroyWindow(p->window);
        }
    }

    internal static void aor(SubtitlePicture* p)
    {
        // The text came from NewUtf8, so av_freep frees it and sets the pointer to null.
        av_freep(&p->text);
        if (p->texture != null)
        {
            SDL_DestroyTexture(p->texture);
        }
    }

    internal static void abz(_Stream* p)
    {
        if (p->avio != null)
        {
            // The buffer is released through avio->buffer, the context's current one, before the
            // context itself is freed.
            ReleaseStreamBuffer(&p->buffer, p->avio->buffer);
            avio_context_free(&p->avio);
        }
        FreeStreamHandle(&p->stream);
    }
}
