using System;
using System.IO;
using System.Text;

// Playback: the read thread fills a packet queue a stream, the video thread decodes and times
// the pictures, SDL's audio callback decodes and mixes the sound, and the event loop shows the
// pictures and hands every other event to the handlers.
internal unsafe partial class Module1
{
    // The player's own events: SDL_USEREVENT with the player as data1.
    internal const uint SDL_USEREVENT = 0x8000u;
    internal const int RefreshEvent = 0;
    internal const int QuitEvent = 1;

    // Packets that the read thread keeps ahead of the decoders.
    internal const ulong QueuedPacketLimit = 256uL;

    internal static readonly ThreadFunction readThread = ReadThread;

    internal static readonly ThreadFunction videoThread = VideoThread;

    internal static readonly AudioCallback audioCallback = FillAudio;

    // Plays an opened media stream until a handler leaves the event loop.
    internal static int PlayStream(_FFplayer* p, Stream stream, string name)
    {
        int ret = OpenPlayer(p, stream, name);
        if (ret >= 0)
        {
            p->clockTime = av_gettime();
            sbyte* threadName = stackalloc sbyte[] { (sbyte)'f', (sbyte)'f', 0 };
            p->readThread = SDL_CreateThread(readThread, threadName, p);
            p->videoThread = SDL_CreateThread(videoThread, threadName, p);
            if (p->audioDevice != 0)
            {
                SDL_PauseAudioDevice(p->audioDevice, 0);
            }
            RunEventLoop(p);
        }
        acj((long)p);
        return ret;
    }

    // 0 from a handler: go on; 1: playback stopped, the events still queued are handled; -1: leave.
    internal static void RunEventLoop(_FFplayer* p)
    {
        SDL_Event e;
        while (p->stopped == 0 ? SDL_WaitEvent(&e) != 0 : SDL_PollEvent(&e) != 0)
        {
            if (e.type == SDL_USEREVENT && e.userData1 == p && e.userCode == RefreshEvent)
            {
                DisplayPicture(p);
                continue;
            }
            // SDL_KEYDOWN with a binding, the player's quit, SDL_WINDOWEVENT_CLOSE; the rest is ignored.
            delegate*<_FFplayer._FFplayerFuncs*, SDL_Event*, int> handler = e.type == 0x300u ? FindKeyHandler(&p->keys._Mypair, e.keySym) : null;
            if (e.type == SDL_USEREVENT && e.userData1 == p && e.userCode == QuitEvent)
            {
                handler = &OnStopAndQuitEvent;
            }
            else if (e.type == 0x200u && e.windowEvent == 14)
            {
                handler = &OnStopEvent;
            }
            if (handler == null)
            {
                handler = &OnIgnoredEvent;
            }
            if (handler(&p->funcs, &e) < 0)
            {
                break;
            }
        }
    }

    internal static void PostPlayerEvent(_FFplayer* p, int code)
    {
        SDL_Event e = default;
        e.type = SDL_USEREVENT;
        e.userCode = code;
        e.userData1 = p;
        SDL_PushEvent(&e);
    }

    // Seconds of media time: the audio callback keeps it on the sound; the wall clock runs it on
    // between callbacks and where there is no sound.
    internal static double GetClock(_FFplayer* p)
    {
        return p->paused != 0 ? p->clockBase : p->clockBase + (av_gettime() - p->clockTime) / 1000000.0;
    }

    internal static int ReadThread(void* data)
    {
        _FFplayer* p = (_FFplayer*)data;
        while (p->stopped == 0)
        {
            if (p->seekRequest != 0)
            {
                Seek(p);
            }
            if (p->eof != 0 || p->videoPackets._Mypair._Mysize + p->audioPackets._Mypair._Mysize > QueuedPacketLimit)
            {
                // At the end, the player quits once every decoder has finished.
                if (p->eof != 0 && p->quitPosted == 0 && (p->videoCodec == null || p->videoDone != 0) && (p->audioCodec == null || p->audioDone != 0))
                {
                    p->quitPosted = 1;
                    PostPlayerEvent(p, QuitEvent);
                }
                SDL_Delay(10u);
                continue;
            }
            AVPacket* packet = (AVPacket*)av_mallocz((ulong)sizeof(AVPacket));
            int ret = av_read_frame(p->format, packet);
            SDL_LockMutex(p->mutex);
            // Only a stream with a decoder is queued: nothing would take another's packets.
            if (ret < 0)
            {
                p->eof = 1;
                FreePacket(packet);
            }
            else if (packet->stream_index == p->videoStream && p->videoCodec != null)
            {
                ListPushBack((void**)&p->videoPackets, 40uL, packet);
            }
            else if (packet->stream_index == p->audioStream && p->audioCodec != null)
            {
                ListPushBack((void**)&p->audioPackets, 40uL, packet);
            }
            else
            {
                if (packet->stream_index == p->subtitleStream)
                {
                    DecodeSubtitle(p, packet);
                }
                FreePacket(packet);
            }
            SDL_CondSignal(p->cond);
            SDL_UnlockMutex(p->mutex);
        }
        return 0;
    }

    // Carries out a chapter step: the queues and decoders start again at the target.
    internal static void Seek(_FFplayer* p)
    {
        SDL_LockMutex(p->mutex);
        avformat_seek_file(p->format, -1, long.MinValue, p->seekTarget, long.MaxValue, 0);
        FlushQueues(p);
        AVCodecContext** codecs = stackalloc AVCodecContext*[] { p->videoCodec, p->audioCodec, p->subtitleCodec };
        for (int i = 0; i < 3; i++)
        {
            if (codecs[i] != null)
            {
                avcodec_flush_buffers(codecs[i]);
            }
        }
        p->eof = p->videoDone = p->audioDone = p->quitPosted = p->seekRequest = 0;
        p->audioBufferIndex = p->audioBufferSize;
        p->audioClock = p->clockBase = (double)p->seekTarget / AV_TIME_BASE;
        p->clockTime = av_gettime();
        p->serial++;
        SDL_CondSignal(p->cond);
        SDL_UnlockMutex(p->mutex);
    }

    // Takes the codec's next frame, feeding it packets from its queue; at the end of the input
    // the codec is drained. 1: a frame; 0: no packet yet; negative: nothing more will come.
    internal static int DecodeFrame(_FFplayer* p, AVCodecContext* codec, void** queue, AVFrame* frame)
    {
        while (true)
        {
            int ret = avcodec_receive_frame(codec, frame);
            if (ret != AVERROR_EAGAIN)
            {
                return ret >= 0 ? 1 : ret;
            }
            AVPacket* packet = (AVPacket*)ListPopFront(queue, 40uL);
            if (packet == null && p->eof == 0)
            {
                return 0;
            }
            // A null packet drains the codec at the end.
            avcodec_send_packet(codec, packet);
            FreePacket(packet);
        }
    }

    internal static double Seconds(_FFplayer* p, int stream, long timestamp)
    {
        AVRational timeBase = p->format->streams[stream]->time_base;
        return timestamp == long.MinValue ? double.NaN : timestamp * (double)timeBase.num / timeBase.den;
    }

    internal static int VideoThread(void* data)
    {
        _FFplayer* p = (_FFplayer*)data;
        AVFrame* frame = av_frame_alloc();
        SDL_LockMutex(p->mutex);
        while (p->stopped == 0)
        {
            int ret = p->videoCodec == null || p->videoDone != 0 ? 0 : DecodeFrame(p, p->videoCodec, (void**)&p->videoPackets, frame);
            if (ret < 0)
            {
                p->videoDone = 1;
            }
            if (ret <= 0)
            {
                SDL_CondWait(p->cond, p->mutex);
                continue;
            }
            // After a seek, the pictures before its target are dropped unseen.
            if (Seconds(p, p->videoStream, frame->pts) < (double)p->seekTarget / AV_TIME_BASE)
            {
                av_frame_unref(frame);
                continue;
            }
            VideoPicture picture = default;
            InitVideoPicture(&picture);
            picture.width = frame->width;
            picture.height = frame->height;
            picture.pts = Seconds(p, p->videoStream, frame->pts);
            p->sws = sws_getCachedContext(p->sws, frame->width, frame->height, (AVPixelFormat)frame->format, frame->width, frame->height, AVPixelFormat.AV_PIX_FMT_BGRA, 2, null, null, null);
            int* linesize = stackalloc int[4];
            byte** planes = stackalloc byte*[4];
            av_image_alloc(planes, linesize, frame->width, frame->height, AVPixelFormat.AV_PIX_FMT_BGRA, 1);
            sws_scale(p->sws, (byte**)frame->data, frame->linesize, 0, frame->height, planes, linesize);
            picture.data = planes[0];
            picture.linesize = linesize[0];
            av_frame_unref(frame);
            int serial = p->serial;
            SDL_UnlockMutex(p->mutex);
            // The picture waits for its time; a seek meanwhile makes it stale.
            while (p->stopped == 0 && p->serial == serial && (p->paused != 0 || picture.pts > GetClock(p)))
            {
                SDL_Delay(5u);
            }
            SDL_LockMutex(p->mutex);
            if (p->serial != serial)
            {
                DestroyVideoPicture(&picture);
                continue;
            }
            DestroyVideoPicture(&p->picture);
            p->picture = picture;
            p->picture.ready = 1;
            PostPlayerEvent(p, RefreshEvent);
        }
        SDL_UnlockMutex(p->mutex);
        av_frame_free(&frame);
        return 0;
    }

    // Shows the newest picture and the subtitle whose time it is.
    internal static void DisplayPicture(_FFplayer* p)
    {
        SDLScreen* s = p->screen;
        if (s == null)
        {
            return;
        }
        SDL_LockMutex(p->mutex);
        VideoPicture* picture = &p->picture;
        if (picture->ready != 0)
        {
            if (s->texture == null || s->textureWidth != picture->width || s->textureHeight != picture->height)
            {
                if (s->texture != null)
                {
                    SDL_DestroyTexture(s->texture);
                }
                // SDL_PIXELFORMAT_ARGB8888 is BGRA in memory; SDL_TEXTUREACCESS_STREAMING.
                s->texture = SDL_CreateTexture(s->renderer, 372645892u, 1, picture->width, picture->height);
                s->textureWidth = picture->width;
                s->textureHeight = picture->height;
            }
            void* pixels;
            int pitch;
            if (SDL_LockTexture(s->texture, null, &pixels, &pitch) == 0)
            {
                for (int y = 0; y < picture->height; y++)
                {
                    memmove((byte*)pixels + y * pitch, picture->data + y * picture->linesize, (ulong)(picture->width * 4));
                }
                SDL_UnlockTexture(s->texture);
            }
            picture->ready = 0;
        }
        double clock = GetClock(p);
        SubtitlePicture* subtitle;
        while ((subtitle = (SubtitlePicture*)ListFront((void**)&p->subtitles)) != null && subtitle->end < clock)
        {
            DeleteSubtitlePicture((SubtitlePicture*)ListPopFront((void**)&p->subtitles, 48uL), 1u);
        }
        SDL_RenderClear(s->renderer);
        if (s->texture != null)
        {
            SDL_RenderCopy(s->renderer, s->texture, null, null);
        }
        if (subtitle != null && subtitle->start <= clock)
        {
            DrawSubtitle(s, subtitle);
        }
        SDL_UnlockMutex(p->mutex);
        SDL_RenderPresent(s->renderer);
    }

    // Draws a subtitle's text centred at the foot of the window; its texture is made once.
    internal static void DrawSubtitle(SDLScreen* s, SubtitlePicture* subtitle)
    {
        int width, height;
        SDL_GetWindowSize(s->window, &width, &height);
        if (subtitle->texture == null && s->font != null)
        {
            SDL_Surface* surface = TTF_RenderUTF8_Blended_Wrapped(s->font, subtitle->text, new SDL_Color { r = 255, g = 255, b = 255, a = 255 }, (uint)(width * 9 / 10));
            if (surface != null)
            {
                subtitle->texture = SDL_CreateTextureFromSurface(s->renderer, surface);
                subtitle->width = surface->w;
                subtitle->height = surface->h;
                SDL_FreeSurface(surface);
            }
        }
        if (subtitle->texture != null)
        {
            SDL_Rect rect = new SDL_Rect { x = (width - subtitle->width) / 2, y = height - subtitle->height - height / 20, w = subtitle->width, h = subtitle->height };
            SDL_RenderCopy(s->renderer, subtitle->texture, null, &rect);
        }
    }

    // Decodes a subtitle packet into a SubtitlePicture of its text and time on screen.
    internal static void DecodeSubtitle(_FFplayer* p, AVPacket* packet)
    {
        AVSubtitle subtitle;
        int got = 0;
        if (p->subtitleCodec == null || avcodec_decode_subtitle2(p->subtitleCodec, &subtitle, &got, packet) < 0 || got == 0)
        {
            return;
        }
        StringBuilder text = new StringBuilder();
        for (int i = 0; i < subtitle.num_rects; i++)
        {
            AVSubtitleRect* rect = subtitle.rects[i];
            text.Append(rect->text != null ? Utf8String(rect->text) : rect->ass != null ? AssText(Utf8String(rect->ass)) : "");
        }
        if (text.Length != 0)
        {
            SubtitlePicture* picture = (SubtitlePicture*)@new(56uL);
            *picture = default;
            picture->start = Seconds(p, packet->stream_index, packet->pts) + subtitle.start_display_time / 1000.0;
            picture->end = subtitle.end_display_time != 0 ? picture->start + (subtitle.end_display_time - subtitle.start_display_time) / 1000.0 : Seconds(p, packet->stream_index, packet->pts + packet->duration);
            picture->text = NewUtf8(text.ToString());
            ListPushBack((void**)&p->subtitles, 48uL, picture);
        }
        avsubtitle_free(&subtitle);
    }

    internal static string Utf8String(sbyte* text)
    {
        int length = 0;
        while (text[length] != 0)
        {
            length++;
        }
        return new string(text, 0, length, Encoding.UTF8);
    }

    // The text of an ASS dialogue line: after its eight leading fields, without {} override
    // blocks, \N a line break.
    internal static string AssText(string line)
    {
        int start = 0;
        for (int field = 0; field < 8 && start >= 0; field++)
        {
            start = line.IndexOf(',', start) + 1;
            start = start == 0 ? -1 : start;
        }
        StringBuilder text = new StringBuilder();
        int depth = 0;
        for (int i = Math.Max(start, 0); i < line.Length; i++)
        {
            if (line[i] == '{' || line[i] == '}')
            {
                depth += line[i] == '{' ? 1 : -1;
            }
            else if (depth == 0 && line[i] == '\\' && i + 1 < line.Length && (line[i + 1] == 'N' || line[i + 1] == 'n'))
            {
                text.Append('\n');
                i++;
            }
            else if (depth == 0)
            {
                text.Append(line[i]);
            }
        }
        return text.ToString().Trim();
    }

    // SDL's audio callback: decodes, converts to the device's format and mixes into its buffer.
    internal static void FillAudio(void* userdata, byte* stream, int len)
    {
        _FFplayer* p = (_FFplayer*)userdata;
        for (int i = 0; i < len; i++)
        {
            stream[i] = 0;
        }
        int bytesPerSecond = p->audioRate * p->audioChannels * 2;
        int written = 0;
        SDL_LockMutex(p->mutex);
        while (written < len && p->audioCodec != null && (p->audioBufferIndex < p->audioBufferSize || DecodeAudio(p) > 0))
        {
            int count = Math.Min(len - written, p->audioBufferSize - p->audioBufferIndex);
            SDL_MixAudioFormat(stream + written, p->audioBuffer + p->audioBufferIndex, 0x8010, (uint)count, 128);
            written += count;
            p->audioBufferIndex += count;
        }
        if (written != 0)
        {
            // What is left in the buffer and what the device holds are still to be heard.
            p->clockBase = p->audioClock - (double)(p->audioBufferSize - p->audioBufferIndex + len) / bytesPerSecond;
            p->clockTime = av_gettime();
        }
        SDL_UnlockMutex(p->mutex);
    }

    // Decodes the next audio frame into the buffer as the device's format; its size, or 0.
    internal static int DecodeAudio(_FFplayer* p)
    {
        AVFrame* frame = av_frame_alloc();
        AVCodecParameters* parameters = p->format->streams[p->audioStream]->codecpar;
        int ret;
        // After a seek, the sound that ends before its target is dropped unheard.
        while ((ret = DecodeFrame(p, p->audioCodec, (void**)&p->audioPackets, frame)) > 0 && Seconds(p, p->audioStream, frame->pts) + (double)frame->nb_samples / parameters->sample_rate < (double)p->seekTarget / AV_TIME_BASE)
        {
            av_frame_unref(frame);
        }
        if (ret < 0)
        {
            p->audioDone = 1;
        }
        if (ret > 0)
        {
            if (p->swr == null)
            {
                p->swr = swr_alloc_set_opts(null, av_get_default_channel_layout(p->audioChannels), AVSampleFormat.AV_SAMPLE_FMT_S16, p->audioRate, av_get_default_channel_layout(parameters->channels), (AVSampleFormat)frame->format, parameters->sample_rate, 0, null);
                swr_init(p->swr);
            }
            int samples = (int)av_rescale_rnd(swr_get_delay(p->swr, parameters->sample_rate) + frame->nb_samples, p->audioRate, parameters->sample_rate, AVRounding.AV_ROUND_UP) + 256;
            int size = av_samples_get_buffer_size(null, p->audioChannels, samples, AVSampleFormat.AV_SAMPLE_FMT_S16, 1);
            if (size > p->audioBufferCapacity)
            {
                av_freep(&p->audioBuffer);
                p->audioBuffer = (byte*)av_malloc((ulong)size);
                p->audioBufferCapacity = size;
            }
            byte* output = p->audioBuffer;
            int converted = swr_convert(p->swr, &output, samples, (byte**)frame->extended_data, frame->nb_samples);
            p->audioBufferIndex = 0;
            p->audioBufferSize = Math.Max(converted, 0) * p->audioChannels * 2;
            double pts = Seconds(p, p->audioStream, frame->pts);
            p->audioClock = (double.IsNaN(pts) ? p->audioClock : pts) + (double)frame->nb_samples / parameters->sample_rate;
            ret = p->audioBufferSize;
        }
        av_frame_free(&frame);
        return Math.Max(ret, 0);
    }
}
