/*
 * Declares the native functions a media player calls: the FFmpeg libraries for demuxing, decoding,
 * filtering, scaling and resampling; SDL2 and SDL2_ttf for windows, rendering, audio, threads and
 * text; and C runtime and Windows kernel functions. It also holds the managed helpers that connect
 * that native code to the runtime. A player count kept under the module lock starts SDL and its
 * font library for the first player and shuts both down after the last one leaves. Many helpers
 * keep a GCHandle in the first eight bytes of a native struct, so native memory can reach managed
 * writers, streams and message strings. Module start-up and domain unload share a reference count
 * and run exit callbacks, and a second reference-counted lock guards the exit lists that the
 * _initatexit methods allocate.
 */
using b;
using ffmodule;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Windows.Forms;

internal unsafe partial class Module1 
{
    // The exit list's ends are kept as void*: Mono cannot load a field whose type is a pointer
    // to a function pointer.
    [FixedAddressValueType]
    internal static void* __onexitend_app_domain;

    /// <summary>
    /// Capacity of the app-domain exit list, counted in entries. _initatexit_app_domain sets it to
    /// 32 and allocates 256 bytes, so each entry gets 8 bytes: one 64-bit function pointer.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    /// <summary>
    /// Start of the app-domain exit list. The value is stored after EncodePointer, so it must go
    /// through DecodePointer before it is dereferenced. It begins equal to __onexitend_app_domain,
    /// which marks the list as empty.
    /// </summary>
    [FixedAddressValueType]
    internal static void* __onexitbegin_app_domain;

    /// <summary>
    /// Reverses EncodePointer. A value is only meaningful if it is decoded in the same process that
    /// encoded it, so these encoded list ends must never be written to shared or persistent
    /// storage.
    /// </summary>
    [DllImport("KERNEL32.dll", PreserveSig = true, SetLastError = false, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.None)]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* DecodePointer(void* _Ptr);

    /// <summary>
    /// Encodes a pointer so the stored exit-list ends are not plain addresses. Each read needs a
    /// matching DecodePointer call.
    /// </summary>
    [DllImport("KERNEL32.dll", PreserveSig = true, SetLastError = false, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.None)]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* EncodePointer(void* _Ptr);

    /// <summary>
    /// Has no DllImport. With MethodImplOptions.Unmanaged, its native body is part of this module
    /// rather than an outside library. awc, _getFiberPtrId and __security_init_cookie are declared
    /// the same way.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int awa(a.gd* p0, ulong p1, sbyte* p2, sbyte* p3);

    /// <summary>
    /// Returns the context passed in when every size, format and flag matches it. Otherwise it
    /// frees that context and returns a new one, so callers must store the return value and never
    /// reuse the old pointer. A null result means creation failed.
    /// </summary>
    [DllImport("swscale", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SwsContext* sws_getCachedContext(SwsContext* p0, int p1, int p2, AVPixelFormat p3, int p4, int p5, AVPixelFormat p6, int p7, SwsFilter* p8, SwsFilter* p9, double* p10);

    /// <summary>
    /// Writes the window's client width and height through the two int pointers. Both must point at
    /// writable ints.
    /// </summary>
    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SDL_GetWindowSize(SDL_Window* p0, int* p1, int* p2);

    [DllImport("ucrtbase.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void _invalid_parameter_noinfo_noreturn();

    /// <summary>
    /// Allocates zero-filled memory that must be released with av_free or av_freep, not with delete
    /// or awg, which bind to the C library's free.
    /// </summary>
    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* av_mallocz(ulong p0);

    /// <summary>
    /// Returns the chosen stream index or a negative error code. Passing -1 as the wanted stream
    /// lets the library choose, and a non-null decoder pointer receives the matching codec.
    /// </summary>
    [DllImport("avformat", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int av_find_best_stream(AVFormatContext* p0, AVMediaType p1, int p2, int p3, AVCodec** p4, int p5);

    /// <summary>
    /// Copies the event into SDL's queue, so the SDL_Event may live on the caller's stack.
    /// </summary>
    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_PushEvent(SDL_Event* p0);

    /// <summary>
    /// Frees every entry and sets the dictionary pointer to null, so the AVDictionary** it is given
    /// may already hold null.
    /// </summary>
    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void av_dict_free(AVDictionary** p0);

    /// <summary>
    /// Returns the frame's best-guess presentation timestamp in the stream's time base.
    /// </summary>
    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern long av_frame_get_best_effort_timestamp(AVFrame* p0);

    /// <summary>
    /// The new texture copies the surface's pixels, so the surface can be freed straight
    /// afterwards.
    /// </summary>
    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SDL_Texture* SDL_CreateTextureFromSurface(SDL_Renderer* p0, SDL_Surface* p1);

    /// <summary>
    /// Reads packets to fill in stream parameters. Use it after avformat_open_input has succeeded
    /// and before choosing streams.
    /// </summary>
    [DllImport("avformat", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int avformat_find_stream_info(AVFormatContext* p0, AVDictionary** p1);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_SetThreadPriority(SDL_ThreadPriority p0);

    /// <summary>
    /// Rounds to an integral value in the current rounding mode. In the default mode, ties go to
    /// the even neighbour: 2.5 gives 2.0 and 3.5 gives 4.0.
    /// </summary>
    [DllImport("libm", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern double rint(double p0);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_SetRenderDrawColor(SDL_Renderer* p0, byte p1, byte p2, byte p3, byte p4);

    /// <summary>
    /// Unlike av_buffersrc_add_frame, this adds a new reference and leaves the caller's frame
    /// untouched, so the caller must still unref it.
    /// </summary>
    [DllImport("avfilter", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int av_buffersrc_write_frame(AVFilterContext* p0, AVFrame* p1);

    /// <summary>
    /// Drops the frame's buffer references and resets its fields, leaving the AVFrame ready to
    /// reuse.
    /// </summary>
    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void av_frame_unref(AVFrame* p0);

    /// <summary>
    /// A flags value of 0 returns the window to windowed mode.
    /// </summary>
    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_SetWindowFullscreen(SDL_Window* p0, uint p1);

    [DllImport("avfilter", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void avfilter_register_all();

    /// <summary>
    /// Compares two timestamps expressed in different time bases. It returns -1, 0 or 1, so callers
    /// never rescale by hand and lose precision.
    /// </summary>
    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int av_compare_ts(long p0, AVRational p1, long p2, AVRational p3);

    /// <summary>
    /// Takes the address of a pointer, frees what it points to and writes null back, so a second
    /// call on the same slot frees nothing.
    /// </summary>
    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void av_freep(void* p0);

    [DllImport("SDL2_ttf", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void TTF_Quit();

    /// <summary>
    /// Releases the packet's data after av_read_frame or decoding. Each packet av_read_frame fills
    /// must be unreferenced before the packet is reused.
    /// </summary>
    [DllImport("avcodec", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void av_packet_unref(AVPacket* p0);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_FillRect(SDL_Surface* p0, SDL_Rect* p1, uint p2);

    /// <summary>
    /// When the output size is 0, it returns the number of bytes needed without writing, so callers
    /// can size a buffer first and then convert.
    /// </summary>
    [DllImport("KERNEL32.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SDL_SetWindowTitle(SDL_Window* p0, sbyte* p1);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SDL_Window* SDL_CreateWindow(sbyte* p0, int p1, int p2, int p3, int p4, uint p5);

    /// <summary>
    /// The mutex must be locked by the caller. It is released while waiting and held again when the
    /// call returns.
    /// </summary>
    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_CondWait(SDL_cond* p0, SDL_mutex* p1);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_LockMutex(SDL_mutex* p0);

    /// <summary>
    /// Pairs with avcodec_receive_frame: one packet may yield zero or more frames, so the caller
    /// drains frames after each send.
    /// </summary>
    [DllImport("avcodec", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int avcodec_send_packet(AVCodecContext* p0, AVPacket* p1);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_RenderFillRect(SDL_Renderer* p0, SDL_Rect* p1);

    [DllImport("vcruntime140.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int __CxxQueryExceptionSize();

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SDL_RenderPresent(SDL_Renderer* p0);

    /// <summary>
    /// Returns a pointer to the first byte equal to the value within the given length, or null when
    /// there is none.
    /// </summary>
    [DllImport("libc", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* memchr(void* p0, int p1, ulong p2);

    /// <summary>
    /// An index of -1 picks the first rendering driver that supports the given flags.
    /// </summary>
    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SDL_Renderer* SDL_CreateRenderer(SDL_Window* p0, int p1, uint p2);

    [DllImport("vcruntime140.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [DllImport("avformat", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void av_dump_format(AVFormatContext* p0, int p1, sbyte* p2, int p3);

    /// <summary>
    /// Returns 0 on failure and a nonzero device id on success. The obtained spec may differ from
    /// the desired one, and that id is what SDL_PauseAudioDevice and SDL_CloseAudioDevice expect.
    /// </summary>
    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern uint SDL_OpenAudioDevice(sbyte* p0, int p1, SDL_AudioSpec* p2, SDL_AudioSpec* p3, int p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* awc(ulong p0);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SDL_CloseAudioDevice(uint p0);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern uint SDL_MapRGBA(SDL_PixelFormat* p0, byte p1, byte p2, byte p3, byte p4);

    /// <summary>
    /// The four trailing uints are the red, green, blue and alpha masks for the given depth.
    /// </summary>
    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SDL_Surface* SDL_CreateRGBSurface(uint p0, int p1, int p2, int p3, uint p4, uint p5, uint p6, uint p7);

    /// <summary>
    /// Seeks so the result lands between the minimum and maximum timestamps, aiming at the middle
    /// one. With stream index -1, the timestamps are in AV_TIME_BASE units.
    /// </summary>
    [DllImport("avformat", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int avformat_seek_file(AVFormatContext* p0, int p1, long p2, long p3, long p4, int p5);

    /// <summary>
    /// The int pointer receives nonzero only when a full subtitle was produced, and only then must
    /// the AVSubtitle later go to avsubtitle_free.
    /// </summary>
    [DllImport("avcodec", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int avcodec_decode_subtitle2(AVCodecContext* p0, AVSubtitle* p1, int* p2, AVPacket* p3);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_CondSignal(SDL_cond* p0);

    /// <summary>
    /// Returns 1 and fills the event when one is pending, and 0 at once when the queue is empty.
    /// SDL_WaitEvent blocks instead.
    /// </summary>
    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_PollEvent(SDL_Event* p0);

    [DllImport("vcruntime140.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int __CxxDetectRethrow(void* p0);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_SetRenderDrawBlendMode(SDL_Renderer* p0, SDL_BlendMode p1);

    [DllImport("vcruntime140.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SDL_GetWindowPosition(SDL_Window* p0, int* p1, int* p2);

    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int av_frame_get_channels(AVFrame* p0);

    [DllImport("avcodec", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void avcodec_free_context(AVCodecContext** p0);

    [DllImport("vcruntime140.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    /// <summary>
    /// The blit that SDL_BlitSurface maps to. It clips against the destination and writes the final
    /// rectangle back into the destination rect.
    /// </summary>
    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_UpperBlit(SDL_Surface* p0, SDL_Rect* p1, SDL_Surface* p2, SDL_Rect* p3);

    /// <summary>
    /// The point size is the second argument. TTF_Init must have run first, which EnterPlayer does
    /// for the first player.
    /// </summary>
    [DllImport("SDL2_ttf", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern _TTF_Font* TTF_OpenFont(sbyte* p0, int p1);

    [DllImport("avformat", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void av_register_all();

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_WaitEvent(SDL_Event* p0);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SDL_ShowWindow(SDL_Window* p0);

    /// <summary>
    /// The result is what avformat_open_input expects. If opening fails, that call frees the
    /// context and writes null through the pointer.
    /// </summary>
    [DllImport("avformat", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern AVFormatContext* avformat_alloc_context();

    /// <summary>
    /// The size argument counts the terminating zero, so copying "abc" needs a destination size of
    /// at least 4.
    /// </summary>
    [DllImport("ucrtbase.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int strcpy_s(sbyte* p0, ulong p1, sbyte* p2);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_SetTextureBlendMode(SDL_Texture* p0, SDL_BlendMode p1);

    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int av_get_channel_layout_nb_channels(ulong p0);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern uint SDL_GetThreadID(SDL_Thread* p0);

    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern long av_get_default_channel_layout(int p0);

    /// <summary>
    /// Returns the byte size for the given channels, samples and format. With alignment 1, for
    /// example, 2 channels × 1024 samples of 16-bit audio give 2 × 1024 × 2 = 4096 bytes.
    /// </summary>
    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int av_samples_get_buffer_size(int* p0, int p1, int p2, AVSampleFormat p3, int p4);

    [DllImport("avcodec", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern AVCodecContext* avcodec_alloc_context3(AVCodec* p0);

    /// <summary>
    /// The copy is allocated by the FFmpeg allocator and must be released with av_free.
    /// </summary>
    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern sbyte* av_strdup(sbyte* p0);

    /// <summary>
    /// Computes a × b / c with the chosen rounding and without 64-bit overflow in the product.
    /// </summary>
    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern long av_rescale_rnd(long p0, long p1, long p2, AVRounding p3);

    /// <summary>
    /// Only sets up the options. swr_init must follow before swr_convert can use the context, and a
    /// non-null first argument is reused rather than allocated.
    /// </summary>
    [DllImport("swresample", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SwrContext* swr_alloc_set_opts(SwrContext* p0, long p1, AVSampleFormat p2, int p3, long p4, AVSampleFormat p5, int p6, int p7, void* p8);

    [DllImport("SDL2_ttf", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SDL_Surface* TTF_RenderText_Solid(_TTF_Font* p0, sbyte* p1, SDL_Color p2);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SDL_mutex* SDL_CreateMutex();

    /// <summary>
    /// Counts active players and starts the native libraries on the first one. It must be paired
    /// with one LeavePlayer per call.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static void EnterPlayer()
    {
        // The first player sets up SDL and its fonts; the module lock keeps the count whole.
        EnterLock();
        try
        {
            // The post-increment compares the old count. Going from 0 to 1 initializes; going from
            // 1 to 2 only counts. An unpaired LeavePlayer can leave the count at -1, and the next
            // EnterPlayer then only brings it back to 0 and skips initialization.
            if (players++ == 0)
            {
                // Video, audio and events start in one call, before TTF_Init, so SDL is up when
                // the font library starts.
                SDL_Init(SDL_INIT_VIDEO | SDL_INIT_AUDIO | SDL_INIT_EVENTS);
                TTF_Init();
            }
        }
        finally
        {
            // Runs even if a native library fails to load and throws, so the module lock is never
            // left held.
            ExitLock();
        }
    }

    [DllImport("SDL2_ttf", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int TTF_Init();

    /// <summary>
    /// Connects an output pad of the first filter to an input pad of the second. Both filters must
    /// belong to the same graph, and avfilter_graph_config runs after all links are made.
    /// </summary>
    [DllImport("avfilter", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int avfilter_link(AVFilterContext* p0, uint p1, AVFilterContext* p2, uint p3);

    [DllImport("libc", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void delete(void* p0, ulong p1);

    [DllImport("libc", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void delete(void* p0);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_QueryTexture(SDL_Texture* p0, uint* p1, int* p2, int* p3, int* p4);

    /// <summary>
    /// A nonzero second argument makes SDL close the RWops after loading, whether or not loading
    /// succeeds.
    /// </summary>
    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SDL_Surface* SDL_LoadBMP_RW(SDL_RWops* p0, int p1);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SDL_SetWindowPosition(SDL_Window* p0, int p1, int p2);

    /// <summary>
    /// The uint is a pixel format and the next int is the access mode. Streaming textures are
    /// written through SDL_LockTexture and SDL_UnlockTexture.
    /// </summary>
    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SDL_Texture* SDL_CreateTexture(SDL_Renderer* p0, uint p1, int p2, int p3, int p4);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_UnlockMutex(SDL_mutex* p0);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SDL_UnlockTexture(SDL_Texture* p0);

    /// <summary>
    /// Returns 0 when both type descriptors name the same type.
    /// </summary>
    [DllImport("vcruntime140.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int __std_type_info_compare(__std_type_info_data* p0, __std_type_info_data* p1);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern uint SDL_GetWindowID(SDL_Window* p0);

    [DllImport("avcodec", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void avsubtitle_free(AVSubtitle* p0);

    [DllImport("vcruntime140.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

    [DllImport("swresample", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int swr_init(SwrContext* p0);

    [DllImport("avcodec", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int avcodec_open2(AVCodecContext* p0, AVCodec* p1, AVDictionary** p2);

    [DllImport("avcodec", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int avcodec_receive_frame(AVCodecContext* p0, AVFrame* p1);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_ShowCursor(int p0);

    /// <summary>
    /// Returns the number of samples written per channel, or a negative error. Passing a null input
    /// flushes samples still held for conversion.
    /// </summary>
    [DllImport("swresample", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int swr_convert(SwrContext* p0, byte** p1, int p2, byte** p3, int p4);

    [DllImport("KERNEL32.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int ReleaseMutex(void* p0);

    [DllImport("avfilter", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int avfilter_graph_create_filter(AVFilterContext** p0, AVFilter* p1, sbyte* p2, sbyte* p3, void* p4, AVFilterGraph* p5);

    /// <summary>
    /// Takes ownership of the frame's references and resets the frame, so the caller must not unref
    /// it afterwards.
    /// </summary>
    [DllImport("avfilter", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int av_buffersrc_add_frame(AVFilterContext* p0, AVFrame* p1);

    /// <summary>
    /// Closes the input, frees the context and writes null through the pointer.
    /// </summary>
    [DllImport("avformat", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void avformat_close_input(AVFormatContext** p0);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SDL_Delay(uint p0);

    /// <summary>
    /// Fills the buffer with a text form of an FFmpeg error code. The size is the buffer length
    /// including the terminator.
    /// </summary>
    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int av_strerror(int p0, sbyte* p1, ulong p2);

    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern sbyte* av_get_sample_fmt_name(AVSampleFormat p0);

    /// <summary>
    /// Flags 0 copies key and value. The dictionary is created on first use and must end with
    /// av_dict_free.
    /// </summary>
    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int av_dict_set(AVDictionary** p0, sbyte* p1, sbyte* p2, int p3);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SDL_Quit();

    [DllImport("KERNEL32.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern uint WaitForSingleObject(void* p0, uint p1);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SDL_bool SDL_SetHint(sbyte* p0, sbyte* p1);

    /// <summary>
    /// Returns a frame when one is ready. While the graph needs more input, it returns a negative
    /// code rather than blocking.
    /// </summary>
    [DllImport("avfilter", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int av_buffersink_get_frame(AVFilterContext* p0, AVFrame* p1);

    /// <summary>
    /// Wall-clock time in microseconds, so dividing by 1000000.0 gives seconds.
    /// </summary>
    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern long av_gettime();

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern sbyte* SDL_GetError();

    [DllImport("msvcp140.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void awd(sbyte* p0);

    [DllImport("msvcp140.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void awe(sbyte* p0);

    [DllImport("msvcp140.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void awf();

    /// <summary>
    /// A null previous program searches from the start and returns the first program holding the
    /// stream index, or null.
    /// </summary>
    [DllImport("avformat", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern AVProgram* av_find_program_from_stream(AVFormatContext* p0, AVProgram* p1, int p2);

    [DllImport("swresample", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void swr_free(SwrContext** p0);

    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* av_malloc(ulong p0);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_Init(uint p0);

    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern AVSampleFormat av_get_packed_sample_fmt(AVSampleFormat p0);

    /// <summary>
    /// Binds to the C library's malloc. Memory from it goes back through delete or awg, which both
    /// bind to free.
    /// </summary>
    [DllImport("libc", EntryPoint = "malloc", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* @new(ulong p0);

    /// <summary>
    /// Returns the samples still buffered inside the resampler, expressed in the given base.
    /// Passing the output rate gives a count in output samples.
    /// </summary>
    [DllImport("swresample", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern long swr_get_delay(SwrContext* p0, long p1);

    /// <summary>
    /// Wraps lines at the given pixel width and returns a new surface that the caller must free.
    /// </summary>
    [DllImport("SDL2_ttf", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SDL_Surface* TTF_RenderUTF8_Blended_Wrapped(_TTF_Font* p0, sbyte* p1, SDL_Color p2, uint p3);

    /// <summary>
    /// Copies stream parameters into the codec context. It must come before avcodec_open2.
    /// </summary>
    [DllImport("avcodec", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int avcodec_parameters_to_context(AVCodecContext* p0, AVCodecParameters* p1);

    [DllImport("avfilter", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int avfilter_graph_config(AVFilterGraph* p0, void* p1);

    [DllImport("ucrtbase.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern _iobuf* __acrt_iob_func(uint p0);

    /// <summary>
    /// Converts the given rows of the source planes into the destination planes and returns the
    /// height of the slice written.
    /// </summary>
    [DllImport("swscale", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int sws_scale(SwsContext* p0, byte** p1, int* p2, int p3, int p4, byte** p5, int* p6);

    [DllImport("avcodec", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void avcodec_register_all();

    [DllImport("avformat", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern AVRational av_guess_frame_rate(AVFormatContext* p0, AVStream* p1, AVFrame* p2);

    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void av_free(void* p0);

    /// <summary>
    /// Rescales a timestamp between time bases. For example, 90000 ticks in 1/90000 become 1000 in
    /// 1/1000, which is one second either way.
    /// </summary>
    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern long av_rescale_q(long p0, AVRational p1, AVRational p2);

    [DllImport("vcruntime140.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("avformat", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int av_read_frame(AVFormatContext* p0, AVPacket* p1);

    /// <summary>
    /// Blocks until the thread ends. If the int pointer is not null, it receives the thread's
    /// return value.
    /// </summary>
    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SDL_WaitThread(SDL_Thread* p0, int* p1);

    [DllImport("avfilter", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern AVFilter* avfilter_get_by_name(sbyte* p0);

    /// <summary>
    /// Classifies a double, such as infinite, NaN or normal, through the pointer it is given.
    /// </summary>
    [DllImport("ucrtbase.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern short _dtest(double* p0);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SDL_cond* SDL_CreateCond();

    [DllImport("avcodec", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern AVCodec* avcodec_find_decoder(AVCodecID p0);

    [DllImport("avcodec", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void av_codec_set_pkt_timebase(AVCodecContext* p0, AVRational p1);

    /// <summary>
    /// A second argument of 0 starts playback and nonzero pauses it. Devices open paused until it
    /// is called with 0.
    /// </summary>
    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SDL_PauseAudioDevice(uint p0, int p1);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_RenderClear(SDL_Renderer* p0);

    [DllImport("avfilter", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern AVFilterGraph* avfilter_graph_alloc();

    /// <summary>
    /// Copies bytes correctly even when the source and destination overlap, which memcpy does not
    /// promise.
    /// </summary>
    [DllImport("libc", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* memmove(void* p0, void* p1, ulong p2);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_RenderCopy(SDL_Renderer* p0, SDL_Texture* p1, SDL_Rect* p2, SDL_Rect* p3);

    /// <summary>
    /// Mixes source samples into the destination at the given volume, where 128 is full volume and
    /// 0 leaves the destination unchanged.
    /// </summary>
    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SDL_MixAudioFormat(byte* p0, byte* p1, ushort p2, uint p3, int p4);

    /// <summary>
    /// Drops the decoder's buffered frames and state so nothing from before a seek is output
    /// afterwards.
    /// </summary>
    [DllImport("avcodec", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void avcodec_flush_buffers(AVCodecContext* p0);

    /// <summary>
    /// The context pointer may hold a context from avformat_alloc_context or null. On failure, the
    /// context is freed and null is written back.
    /// </summary>
    [DllImport("avformat", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int avformat_open_input(AVFormatContext** p0, sbyte* p1, AVInputFormat* p2, AVDictionary** p3);

    /// <summary>
    /// On success, the void** receives writable pixels and the int receives the row pitch in bytes.
    /// Rows must be addressed by pitch, not by width times pixel size.
    /// </summary>
    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SDL_LockTexture(SDL_Texture* p0, SDL_Rect* p1, void** p2, int* p3);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SDL_SetWindowSize(SDL_Window* p0, int p1, int p2);

    /// <summary>
    /// Copies at most size − 1 bytes, always ends with a terminator, and returns the full source
    /// length. A result ≥ size means the text was cut.
    /// </summary>
    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern ulong av_strlcpy(sbyte* p0, sbyte* p1, ulong p2);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SDL_RaiseWindow(SDL_Window* p0);

    [DllImport("SDL2", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SDL_RWops* SDL_RWFromMem(void* p0, int p1);

    /// <summary>
    /// Removes one player from the count and shuts down the native libraries after the last. True
    /// means this call performed the shutdown.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool LeavePlayer()
    {
        // The last player shuts SDL down again; the result says whether this was the last.
        EnterLock();
        try
        {
            // The pre-decrement compares the new count. With two players, the first leave gives 1
            // and returns false, and the second gives 0 and quits.
            if (--players != 0)
            {
                return false;
            }
            // The font library stops before SDL, the reverse of EnterPlayer's start-up order.
            TTF_Quit();
            SDL_Quit();
            return true;
        }
        finally
        {
            ExitLock();
        }
    }

    [DllImport("avfilter", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void avfilter_graph_free(AVFilterGraph** p0);

    /// <summary>
    /// Both awg overloads bind to the C library's free, like delete. DeleteMarshalBuffer uses the
    /// one-argument form.
    /// </summary>
    [DllImport("libc", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void awg(void* p0, ulong p1);

    [DllImport("libc", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void awg(void* p0);

    /// <summary>
    /// Allocates one buffer for all planes and fills the data pointers and line sizes. Only the
    /// first data pointer is released, with av_freep.
    /// </summary>
    [DllImport("avutil", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int av_image_alloc(byte** p0, int* p1, int p2, int p3, AVPixelFormat p4, int p5);

    [DllImport("vcruntime140.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void __std_exception_destroy(__std_exception_data* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* _getFiberPtrId();

    /// <summary>
    /// Runs registered exit handlers and flushes streams without ending the process, so the domain
    /// can unload while the process keeps running.
    /// </summary>
    [DllImport("ucrtbase.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void _cexit();

    [DllImport("KERNEL32.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void Sleep(uint p0);

    [DllImport("libc", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void abort();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void __security_init_cookie();

    [DllImport("vcruntime140.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [DllImport("ucrtbase.dll", PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void terminate();

    /// <summary>
    /// Frees nothing: both arguments are ignored.
    /// </summary>
    internal static void delete(void* ptr, void* place)
    {
    }

    /// <summary>
    /// Empty, so destroying the base releases nothing. DestroyIteratorBase below is the same.
    /// </summary>
    internal unsafe static void DestroyContainerBase(std._Container_base12* p)
    {
    }

    internal unsafe static void DestroyIteratorBase(std._Iterator_base12* p)
    {
    }

    /// <summary>
    /// Always returns null, whatever type information is passed.
    /// </summary>
    internal unsafe static void* GetRefCountDeleter(std._Ref_count_base* p, type_info* typeInfo)
    {
        return null;
    }

    /// <summary>
    /// Returns the pointer without touching the memory, so the caller's contents stay as they are.
    /// </summary>
    internal unsafe static VideoPicture* InitVideoPicture(VideoPicture* p)
    {
        return p;
    }

    /// <summary>
    /// Passes the address of the embedded _Mypair member to agu. Each Destroy…List method below
    /// follows this pattern with its own function.
    /// </summary>
    internal unsafe static void DestroyFirstList(std.ca* p)
    {
        agu(&p->_Mypair);
    }

    internal unsafe static void DestroyVideoPicture(VideoPicture* p)
    {
        abp(p);
    }

    internal unsafe static void DestroyTree(std.cb* p)
    {
        aig(&p->_Mypair);
    }

    /// <summary>
    /// Ignores the owning object and releases the buffer through av_free, so the buffer must come
    /// from the FFmpeg allocator.
    /// </summary>
    internal unsafe static void ReleaseStreamBuffer(_Stream.ah* p, byte* ptr)
    {
        av_free(ptr);
    }

    internal unsafe static void DestroySecondList(std.cd* p)
    {
        agq(&p->_Mypair);
    }

    internal unsafe static void DestroyThirdList(std.ce* p)
    {
        agp(&p->_Mypair);
    }

    internal unsafe static void DestroyFourthList(std.cf* p)
    {
        agn(&p->_Mypair);
    }

    /// <summary>
    /// The DestroyTrivial methods have empty bodies, so those types release nothing when they are
    /// destroyed.
    /// </summary>
    internal unsafe static void DestroyTrivialFirst(std.ci* p)
    {
    }

    internal unsafe static void DestroyTrivialSecond(std.cj* p)
    {
    }

    /// <summary>
    /// Every handler takes the same player-functions pointer and event, so callers can use them
    /// interchangeably. This one ignores the event and returns 0.
    /// </summary>
    internal unsafe static int OnIgnoredEvent(_FFplayer._FFplayerFuncs* p, SDL_Event* evnt)
    {
        return 0;
    }

    /// <summary>
    /// Runs acj on the player and returns 1. The event argument is not read.
    /// </summary>
    internal unsafe static int OnStopEvent(_FFplayer._FFplayerFuncs* p, SDL_Event* evnt)
    {
        acj(p->player);
        return 1;
    }

    /// <summary>
    /// Runs the same acj call as OnStopEvent but returns -1, so callers can tell the two outcomes
    /// apart by the result alone.
    /// </summary>
    internal unsafe static int OnStopAndQuitEvent(_FFplayer._FFplayerFuncs* p, SDL_Event* evnt)
    {
        acj(p->player);
        return -1;
    }

    internal unsafe static int OnCommandEvent(_FFplayer._FFplayerFuncs* p, SDL_Event* evnt)
    {
        aec(p->player);
        return 0;
    }

    /// <summary>
    /// The three OnSetMode handlers differ only in the number passed to adq: 0, 1 or 3.
    /// </summary>
    internal unsafe static int OnSetModeZero(_FFplayer._FFplayerFuncs* p, SDL_Event* evnt)
    {
        adq(p->player, 0);
        return 0;
    }

    internal unsafe static int OnSetModeOne(_FFplayer._FFplayerFuncs* p, SDL_Event* evnt)
    {
        adq(p->player, 1);
        return 0;
    }

    internal unsafe static int OnSetModeThree(_FFplayer._FFplayerFuncs* p, SDL_Event* evnt)
    {
        adq(p->player, 3);
        return 0;
    }

    /// <summary>
    /// The two step handlers pass 1 and -1 to ads and differ only in that sign.
    /// </summary>
    internal unsafe static int OnStepForward(_FFplayer._FFplayerFuncs* p, SDL_Event* evnt)
    {
        ads(p->player, 1);
        return 0;
    }

    internal unsafe static int OnStepBackward(_FFplayer._FFplayerFuncs* p, SDL_Event* evnt)
    {
        ads(p->player, -1);
        return 0;
    }

    internal unsafe static int OnFirstCommandEvent(_FFplayer._FFplayerFuncs* p, SDL_Event* evnt)
    {
        aed(p->player);
        return 0;
    }

    internal unsafe static int OnSecondCommandEvent(_FFplayer._FFplayerFuncs* p, SDL_Event* evnt)
    {
        aeg(p->player);
        return 0;
    }

    internal unsafe static void DestroyFifthList(std.cv* p)
    {
        afy(&p->_Mypair);
    }

    /// <summary>
    /// The first eight bytes of the cy struct hold a GCHandle as a 64-bit value. This reads the
    /// handle and casts its target, which returns null when no writer is set and throws
    /// InvalidCastException when the target is another type.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static TextWriter GetTextWriter(cy* p)
    {
        nint value = new IntPtr(*(long*)p);
        GCHandle gCHandle = (GCHandle)value;
        return (TextWriter)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static TextWriter GetTextWriterConst(cy* p)
    {
        nint value = new IntPtr(*(long*)p);
        GCHandle gCHandle = (GCHandle)value;
        return (TextWriter)gCHandle.Target;
    }

    /// <summary>
    /// Replaces the handle's target in place without allocating a new handle. InitTextWriterHandle
    /// must have filled the slot first.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static cy* SetTextWriter(cy* p, TextWriter t)
    {
        IntPtr intPtr = new IntPtr(*(long*)p);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Target = t;
        return p;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot. After this, the slot must not be read or freed again
    /// until InitTextWriterHandle runs.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeTextWriterHandle(cy* p)
    {
        nint value = new IntPtr(*(long*)p);
        GCHandle gCHandle = (GCHandle)value;
        gCHandle.Free();
        *(long*)p = 0L;
    }

    /// <summary>
    /// Allocates a normal handle with a null target and stores its value in the slot. The same
    /// init, get, set and free pattern repeats below for dc, du, dw and iq.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal unsafe static cy* InitTextWriterHandle(cy* p)
    {
        *(long*)p = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return p;
    }

    /// <summary>
    /// Same free-and-zero step as FreeTextWriterHandle, applied to the dc slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeObjectHandle(dc* p)
    {
        nint value = new IntPtr(*(long*)p);
        GCHandle gCHandle = (GCHandle)value;
        gCHandle.Free();
        *(long*)p = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal unsafe static dc* InitObjectHandle(dc* p)
    {
        *(long*)p = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return p;
    }

    /// <summary>
    /// Copies the container's first eight bytes into the iterator, so the iterator starts at
    /// whatever node pointer the container stores first. BeginIteratorB and BeginIteratorC do the
    /// same.
    /// </summary>
    internal unsafe static std.cu* BeginIteratorA(std.dj* p, std.cu* t)
    {
        *(long*)t = *(long*)p;
        return t;
    }

    /// <summary>
    /// Calls adx with the stored pointer and 3 only when the slot is nonzero, so an empty slot is
    /// skipped.
    /// </summary>
    internal unsafe static void DestroyOwnedPointer(std.dr* p)
    {
        long num = *(long*)p;
        if (num != 0L)
        {
            adx(num, 3u);
        }
    }

    /// <summary>
    /// Returns the boxed value held by the du handle. Both getters return null when no value has
    /// been set.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ValueType GetValueTypeHandleTarget(du* p)
    {
        nint value = new IntPtr(*(long*)p);
        GCHandle gCHandle = (GCHandle)value;
        return (ValueType)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static ValueType GetValueTypeHandleTargetConst(du* p)
    {
        nint value = new IntPtr(*(long*)p);
        GCHandle gCHandle = (GCHandle)value;
        return (ValueType)gCHandle.Target;
    }

    /// <summary>
    /// Stores a boxed value as the handle's new target. Later changes to the caller's original
    /// value are not seen through the handle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static du* SetValueTypeHandle(du* p, ValueType t)
    {
        IntPtr intPtr = new IntPtr(*(long*)p);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Target = t;
        return p;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeValueTypeHandle(du* p)
    {
        nint value = new IntPtr(*(long*)p);
        GCHandle gCHandle = (GCHandle)value;
        gCHandle.Free();
        *(long*)p = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal unsafe static du* InitValueTypeHandle(du* p)
    {
        *(long*)p = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return p;
    }

    /// <summary>
    /// Reads the Stream target from the dw slot, with the same null and cast rules as the writer
    /// getters.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static Stream GetStream(dw* p)
    {
        nint value = new IntPtr(*(long*)p);
        GCHandle gCHandle = (GCHandle)value;
        return (Stream)gCHandle.Target;
    }

    /// <summary>
    /// Points the existing handle at a new stream. The old stream is neither closed nor disposed
    /// here.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static dw* SetStream(dw* p, Stream t)
    {
        IntPtr intPtr = new IntPtr(*(long*)p);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Target = t;
        return p;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeStreamHandle(dw* p)
    {
        nint value = new IntPtr(*(long*)p);
        GCHandle gCHandle = (GCHandle)value;
        gCHandle.Free();
        *(long*)p = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal unsafe static dw* InitStreamHandle(dw* p)
    {
        *(long*)p = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return p;
    }

    /// <summary>
    /// Frees the pointer stored in the first eight bytes through awg, which binds to the C
    /// library's free. A null stored pointer is allowed, since free ignores it.
    /// </summary>
    internal unsafe static void DeleteMarshalBuffer(msclr.interop.details.bw* p)
    {
        awg((void*)*(long*)p);
    }

    /// <summary>
    /// Calls aaq with the pointer from the first eight bytes, a count of 1 and an element size of
    /// 32. The other FreeHead methods differ only in element size: 32, 40, 48 or 56.
    /// </summary>
    internal unsafe static void FreeHead32A(std.eb* p)
    {
        aaq(*(long*)p, 1uL, 32uL);
    }

    internal unsafe static void FreeHead48A(std.ec* p)
    {
        aaq(*(long*)p, 1uL, 48uL);
    }

    internal unsafe static void DestroyTrivialThird(std.ed* p)
    {
    }

    internal unsafe static void FreeHead48B(std.ei* p)
    {
        aaq(*(long*)p, 1uL, 48uL);
    }

    internal unsafe static void FreeHead32B(std.el* p)
    {
        aaq(*(long*)p, 1uL, 32uL);
    }

    internal unsafe static void FreeHead48C(std.eo* p)
    {
        aaq(*(long*)p, 1uL, 48uL);
    }

    internal unsafe static void FreeHead40A(std.es* p)
    {
        aaq(*(long*)p, 1uL, 40uL);
    }

    internal unsafe static void FreeHead56A(std.ex* p)
    {
        aaq(*(long*)p, 1uL, 56uL);
    }

    internal unsafe static void FreeHead40B(std.ez* p)
    {
        aaq(*(long*)p, 1uL, 40uL);
    }

    internal unsafe static void FreeHead48D(std.fd* p)
    {
        aaq(*(long*)p, 1uL, 48uL);
    }

    internal unsafe static void DestroyStringBuffer(std.ee._Bxty* p)
    {
    }

    /// <summary>
    /// Returns long.MaxValue converted to ulong, which is 9223372036854775807, whatever is passed.
    /// </summary>
    internal unsafe static ulong MaxSize(std.bx* p)
    {
        return long.MaxValue;
    }

    internal unsafe static void DestroyTrivialFourth(std.fk* p)
    {
    }

    internal unsafe static void DestroyTrivialFifth(std.fl* p)
    {
    }

    internal unsafe static void DestroyTrivialSixth(std.fm* p)
    {
    }

    /// <summary>
    /// After aaq, the slot is zeroed, so a second call passes 0 rather than the old pointer.
    /// </summary>
    internal unsafe static void FreeContainerProxy(std.er* p)
    {
        aaq(*(long*)p, 1uL, 16uL);
        *(long*)p = 0L;
    }

    /// <summary>
    /// FreeNode and FreeNewNode methods pass the node, a count of 1 and the node's fixed size to
    /// aaq. The container argument is ignored.
    /// </summary>
    internal unsafe static void FreeNode40A(std.es* p, std.et* _Pnode)
    {
        aaq(_Pnode, 1uL, 40uL);
    }

    internal unsafe static void FreeNode56A(std.ex* p, std.ew* _Pnode)
    {
        aaq(_Pnode, 1uL, 56uL);
    }

    internal unsafe static std.fq* BeginIteratorB(std.df* p, std.fq* t)
    {
        *(long*)t = *(long*)p;
        return t;
    }

    /// <summary>
    /// Stores the node pointer in the iterator's first eight bytes and ignores the list pointer.
    /// All MakeIterator methods work this way.
    /// </summary>
    internal unsafe static std.ey* MakeIterator40(std.ey* p, std.et* _Pnode, std.eu* _Plist)
    {
        *(long*)p = (long)_Pnode;
        return p;
    }

    /// <summary>
    /// Passes the caller's count with a 40-byte element size. The other DeallocateNodes methods use
    /// 32, 48 or 56.
    /// </summary>
    internal unsafe static void DeallocateNodes40(std.fo* p, std.et* _Ptr, ulong _Count)
    {
        aaq(_Ptr, _Count, 40uL);
    }

    internal unsafe static void FreeNode40B(std.ez* p, std.et* _Pnode)
    {
        aaq(_Pnode, 1uL, 40uL);
    }

    internal unsafe static std.cw* BeginIteratorC(std.dh* p, std.cw* t)
    {
        *(long*)t = *(long*)p;
        return t;
    }

    internal unsafe static std.ef* MakeIterator48A(std.ef* p, std.eg* _Pnode, std.eh* _Plist)
    {
        *(long*)p = (long)_Pnode;
        return p;
    }

    internal unsafe static void DeallocateNodes48A(std.fr* p, std.eg* _Ptr, ulong _Count)
    {
        aaq(_Ptr, _Count, 48uL);
    }

    internal unsafe static void DeallocateNodes32(std.fs* p, std.ek* _Ptr, ulong _Count)
    {
        aaq(_Ptr, _Count, 32uL);
    }

    internal unsafe static std.bm* MakeIterator48B(std.bm* p, std.em* _Pnode, std.en* _Plist)
    {
        *(long*)p = (long)_Pnode;
        return p;
    }

    internal unsafe static void DeallocateNodes48B(std.ft* p, std.em* _Ptr, ulong _Count)
    {
        aaq(_Ptr, _Count, 48uL);
    }

    internal unsafe static std.ev* MakeIterator56(std.ev* p, std.ew* _Pnode, std.fp* _Plist)
    {
        *(long*)p = (long)_Pnode;
        return p;
    }

    internal unsafe static void DeallocateNodes56(std.fu* p, std.ew* _Ptr, ulong _Count)
    {
        aaq(_Ptr, _Count, 56uL);
    }

    internal unsafe static std.fa* MakeIterator48C(std.fa* p, std.fb* _Pnode, std.fc* _Plist)
    {
        *(long*)p = (long)_Pnode;
        return p;
    }

    internal unsafe static void DeallocateNodes48C(std.fv* p, std.fb* _Ptr, ulong _Count)
    {
        aaq(_Ptr, _Count, 48uL);
    }

    internal static void NoOp()
    {
    }

    /// <summary>
    /// Always runs aoq on the object. Bit 0 of flags decides whether the 160-byte block is also
    /// freed: flags 1 destroys and frees, while flags 0 only destroys, leaving the memory with the
    /// caller. Either way the pointer is returned.
    /// </summary>
    internal unsafe static void* DeleteSDLScreen(SDLScreen* p, uint flags)
    {
        aoq(p);
        // Only bit 0 counts. Flags 3, for example, still frees, and flags 2 does not.
        if ((flags & 1u) != 0)
        {
            delete(p, 160uL);
        }
        return p;
    }

    /// <summary>
    /// Same pattern as DeleteSDLScreen: aor always runs, and bit 0 of flags frees a 56-byte block.
    /// </summary>
    internal unsafe static void* DeleteSubtitlePicture(SubtitlePicture* p, uint flags)
    {
        aor(p);
        if ((flags & 1u) != 0)
        {
            delete(p, 56uL);
        }
        return p;
    }

    /// <summary>
    /// Same pattern: abz always runs, and bit 0 of flags frees a 40-byte block.
    /// </summary>
    internal unsafe static void* DeleteStream(_Stream* p, uint flags)
    {
        abz(p);
        if ((flags & 1u) != 0)
        {
            delete(p, 40uL);
        }
        return p;
    }

    internal unsafe static void DestroyTrivialSeventh(std.gl* p)
    {
    }

    internal unsafe static void FreeNode48A(std.ei* p, std.eg* _Pnode)
    {
        aaq(_Pnode, 1uL, 48uL);
    }

    internal unsafe static void FreeNewNode48A(std.da* p, std.eg* _Newnode)
    {
        aaq(_Newnode, 1uL, 48uL);
    }

    internal unsafe static void FreeNode56B(std.ex* p, std.ew* _Pnode)
    {
        aaq(_Pnode, 1uL, 56uL);
    }

    internal unsafe static void FreeNewNode56(std.df* p, std.ew* _Newnode)
    {
        aaq(_Newnode, 1uL, 56uL);
    }

    internal unsafe static void FreeNode40C(std.ez* p, std.et* _Pnode)
    {
        aaq(_Pnode, 1uL, 40uL);
    }

    internal unsafe static void FreeNewNode40A(std.dh* p, std.et* _Newnode)
    {
        aaq(_Newnode, 1uL, 40uL);
    }

    internal unsafe static void FreeNode40D(std.es* p, std.et* _Pnode)
    {
        aaq(_Pnode, 1uL, 40uL);
    }

    internal unsafe static void FreeNewNode40B(std.dd* p, std.et* _Newnode)
    {
        aaq(_Newnode, 1uL, 40uL);
    }

    internal unsafe static void FreeNode48B(std.fd* p, std.fb* _Pnode)
    {
        aaq(_Pnode, 1uL, 48uL);
    }

    internal unsafe static void FreeNewNode48B(std.dj* p, std.fb* _Newnode)
    {
        aaq(_Newnode, 1uL, 48uL);
    }

    /// <summary>
    /// Maps a Windows Forms key to an int key code of the form SDL2 uses. Keys that produce a
    /// character give its lowercase ASCII code. Other keys give 1073741824 (bit 30) plus a further
    /// number, and unknown keys give 0.
    /// </summary>
    internal static int ToSdlKeycode(Keys key)
    {
        switch (key)
        {
            case Keys.Back:
                return 8;
            case Keys.Tab:
                return 9;
            case Keys.Clear:
                // Codes like this one have bit 30 set: 1073741980 − 1073741824 leaves 156. SDL2
                // builds the codes of keys without a character value this way.
                return 1073741980;
            case Keys.Return:
                return 13;
            // The side-neutral modifier keys return the same codes as their left-hand keys.
            // ShiftKey and LShiftKey both give 1073742049, so callers cannot tell them apart.
            case Keys.ShiftKey:
                return 1073742049;
            case Keys.ControlKey:
                return 1073742048;
            case Keys.Menu:
                return 1073742050;
            case Keys.Pause:
                return 1073741896;
            case Keys.Capital:
                return 1073741881;
            case Keys.Escape:
                return 27;
            case Keys.Space:
                return 32;
            case Keys.Prior:
                return 1073741899;
            case Keys.Next:
                return 1073741902;
            case Keys.End:
                return 1073741901;
            case Keys.Home:
                return 1073741898;
            case Keys.Left:
                return 1073741904;
            case Keys.Up:
                return 1073741906;
            case Keys.Right:
                return 1073741903;
            case Keys.Down:
                return 1073741905;
            case Keys.Select:
                return 1073741943;
            case Keys.Snapshot:
                return 1073741894;
            case Keys.Insert:
                return 1073741897;
            case Keys.Delete:
                // Delete gives 127 and Back gives 8, their ASCII control codes, not bit-30 codes.
                return 127;
            case Keys.Help:
                return 1073741941;
            case Keys.D0:
                // The digit row gives the ASCII digits 48 to 57. The numeric keypad below gives
                // bit-30 codes instead, so D1 and NumPad1 differ.
                return 48;
            case Keys.D1:
                return 49;
            case Keys.D2:
                return 50;
            case Keys.D3:
                return 51;
            case Keys.D4:
                return 52;
            case Keys.D5:
                return 53;
            case Keys.D6:
                return 54;
            case Keys.D7:
                return 55;
            case Keys.D8:
                return 56;
            case Keys.D9:
                return 57;
            case Keys.A:
                // Letters give lowercase ASCII, so A gives 97 ('a'), not 65. Modifiers are handled
                // separately, not folded into the code.
                return 97;
            case Keys.B:
                return 98;
            case Keys.C:
                return 99;
            case Keys.D:
                return 100;
            case Keys.E:
                return 101;
            case Keys.F:
                return 102;
            case Keys.G:
                return 103;
            case Keys.H:
                return 104;
            case Keys.I:
                return 105;
            case Keys.J:
                return 106;
            case Keys.K:
                return 107;
            case Keys.L:
                return 108;
            case Keys.M:
                return 109;
            case Keys.N:
                return 110;
            case Keys.O:
                return 111;
            case Keys.P:
                return 112;
            case Keys.Q:
                return 113;
            case Keys.R:
                return 114;
            case Keys.S:
                return 115;
            case Keys.T:
                return 116;
            case Keys.U:
                return 117;
            case Keys.V:
                return 118;
            case Keys.W:
                return 119;
            case Keys.X:
                return 120;
            case Keys.Y:
                return 121;
            case Keys.Z:
                return 122;
            case Keys.LWin:
                return 1073742051;
            case Keys.RWin:
                return 1073742055;
            case Keys.Apps:
                return 1073741925;
            case Keys.Sleep:
                return 1073742106;
            case Keys.NumPad0:
                return 1073741922;
            case Keys.NumPad1:
                return 1073741913;
            case Keys.NumPad2:
                return 1073741914;
            case Keys.NumPad3:
                return 1073741915;
            case Keys.NumPad4:
                return 1073741916;
            case Keys.NumPad5:
                return 1073741917;
            case Keys.NumPad6:
                return 1073741918;
            case Keys.NumPad7:
                return 1073741919;
            case Keys.NumPad8:
                return 1073741920;
            case Keys.NumPad9:
                return 1073741921;
            case Keys.Multiply:
                return 1073741909;
            case Keys.Add:
                return 1073741911;
            case Keys.Separator:
                return 1073741912;
            case Keys.Subtract:
                return 1073741910;
            case Keys.Decimal:
                return 1073741923;
            case Keys.Divide:
                return 1073741908;
            case Keys.F1:
                return 1073741882;
            case Keys.F2:
                return 1073741883;
            case Keys.F3:
                return 1073741884;
            case Keys.F4:
                return 1073741885;
            case Keys.F5:
                return 1073741886;
            case Keys.F6:
                return 1073741887;
            case Keys.F7:
                return 1073741888;
            case Keys.F8:
                return 1073741889;
            case Keys.F9:
                return 1073741890;
            case Keys.F10:
                return 1073741891;
            case Keys.F11:
                return 1073741892;
            case Keys.F12:
                return 1073741893;
            case Keys.F13:
                return 1073741928;
            case Keys.F14:
                return 1073741929;
            case Keys.F15:
                return 1073741930;
            case Keys.F16:
                return 1073741931;
            case Keys.F17:
                return 1073741932;
            case Keys.F18:
                return 1073741933;
            case Keys.F19:
                return 1073741934;
            case Keys.F20:
                return 1073741935;
            case Keys.F21:
                return 1073741936;
            case Keys.F22:
                return 1073741937;
            case Keys.F23:
                return 1073741938;
            case Keys.F24:
                return 1073741939;
            case Keys.NumLock:
                return 1073741907;
            case Keys.Scroll:
                return 1073741895;
            case Keys.LShiftKey:
                return 1073742049;
            case Keys.RShiftKey:
                return 1073742053;
            case Keys.LControlKey:
                return 1073742048;
            case Keys.RControlKey:
                return 1073742052;
            case Keys.LMenu:
                return 1073742050;
            case Keys.RMenu:
                return 1073742054;
            case Keys.BrowserBack:
                return 1073742094;
            case Keys.BrowserForward:
                return 1073742095;
            case Keys.BrowserRefresh:
                return 1073742097;
            case Keys.BrowserStop:
                return 1073742096;
            case Keys.BrowserSearch:
                return 1073742092;
            case Keys.BrowserFavorites:
                return 1073742098;
            case Keys.BrowserHome:
                return 1073742093;
            case Keys.VolumeMute:
                return 1073741951;
            case Keys.VolumeDown:
                return 1073741953;
            case Keys.VolumeUp:
                return 1073741952;
            case Keys.MediaNextTrack:
                return 1073742082;
            case Keys.MediaPreviousTrack:
                return 1073742083;
            case Keys.MediaStop:
                return 1073742084;
            case Keys.MediaPlayPause:
                return 1073742085;
            case Keys.LaunchMail:
                return 1073742089;
            case Keys.SelectMedia:
                return 1073742087;
            case Keys.OemSemicolon:
                // OEM punctuation keys give the ASCII code of their unshifted character, such as
                // 59 for ';' and 61 for '='.
                return 59;
            case Keys.Oemplus:
                return 61;
            case Keys.Oemcomma:
                return 44;
            case Keys.OemMinus:
                return 45;
            case Keys.OemPeriod:
                return 46;
            case Keys.OemQuestion:
                return 47;
            case Keys.Oemtilde:
                return 96;
            case Keys.OemOpenBrackets:
                return 91;
            case Keys.OemPipe:
                return 92;
            case Keys.OemCloseBrackets:
                return 93;
            case Keys.OemQuotes:
                return 39;
            case Keys.Exsel:
                return 1073741988;
            default:
                // Any key not listed, including keys combined with modifier bits in the Keys
                // value, returns 0.
                return 0;
        }
    }

    /// <summary>
    /// Carries both the original failure and the one raised while cleaning up after it, so neither
    /// is lost.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Adds the handler to ModuleUninitializer's list. The module uses it to hook DomainUnload
    /// during initialization.
    /// </summary>
    internal static void RegisterModuleUninitializer(EventHandler handler)
    {
        ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        // False for reason values 0 and 1, and true only above 1.
        return __scrt_native_dllmain_reason > 1u;
    }

    [SecuritySafeCritical]
    internal unsafe static int DefaultDomainCallback(void* cookie)
    {
        // Ignores the cookie and only keeps a boxed constant alive, so the call always returns 0.
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    [SecuritySafeCritical]
    internal static bool CheckInitializationState()
    {
        // True in either of two cases: aui() holds while zr is clear, or auj() holds while zy is
        // clear and native startup has not begun.
        return (aui() && !zr) || (auj() && !zy && __scrt_current_native_startup_state == __scrt_native_startup_state.__scrt_native_startup_not_started);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetInitializedFlag()
    {
        return zp;
    }

    /// <summary>
    /// The message is set before aum runs, so if aum throws, Initialize reports this step's text.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static void InitializeDefaultAppDomain(LanguageSupport* p)
    {
        SetMessage(&p->message, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        aum();
    }

    /// <summary>
    /// The unload message is set before DomainUnload is registered, so a failure while registering
    /// names this step.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void InitializeUninitializer(LanguageSupport* p)
    {
        SetMessage(&p->message, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(DomainUnload);
    }

    [SecurityCritical]
    internal static void RunExitCallbacks()
    {
        _app_exit_callback();
    }

    [SecurityCritical]
    internal unsafe static int UninitializeDomain(void* cookie)
    {
        // The exit callbacks run first. The native runtime is shut down with _cexit only when zv
        // is set, and then the startup state goes back to not started so a later load can start it
        // again.
        _exit_callback();
        zr = false;
        if (zv)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_native_startup_not_started;
            zv = false;
        }
        zy = false;
        return 0;
    }

    /// <summary>
    /// Runs exit callbacks once per unload. The Interlocked.Exchange lets only the first call that
    /// finds zn at 0 through, so repeated unload events do nothing, and nothing runs while zt is 0.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    [SecurityCritical]
    internal static void DomainUnload(object sender, EventArgs e)
    {
        if (zt != 0 && Interlocked.Exchange(ref zn, 1) == 0)
        {
            // The decrement happens before the callbacks. Whether this was the last reference is
            // fixed then, and auw runs after the callbacks only in that case.
            bool lastReference = Interlocked.Decrement(ref zs) == 0;
            RunExitCallbacks();
            if (lastReference)
            {
                auw();
            }
        }
    }

    /// <summary>
    /// Undoes the reference taken in Initialize after a failure. Any error during cleanup is
    /// wrapped with the original error into one nested exception.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void CleanupAfterFailure(LanguageSupport* p, Exception innerException)
    {
        try
        {
            bool lastReference = Interlocked.Decrement(ref zs) == 0;
            RunExitCallbacks();
            if (lastReference)
            {
                auw();
            }
        }
        catch (Exception nestedException)
        {
            ThrowNestedModuleLoadException(innerException, nestedException);
        }
        catch
        {
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    [SecurityCritical]
    internal unsafe static LanguageSupport* ConstructLanguageSupport(LanguageSupport* p)
    {
        InitMessageHandle(&p->message);
        return p;
    }

    [SecurityCritical]
    internal unsafe static void DestroyLanguageSupport(LanguageSupport* p)
    {
        FreeMessageHandle(&p->message);
    }

    /// <summary>
    /// Sets a failure message, takes one reference, then runs aut. On any failure, it undoes the
    /// reference and throws ModuleLoadException carrying the message of the last step that set one.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void Initialize(LanguageSupport* p)
    {
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetMessage(&p->message, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                // The increment and flag are set inside a finally in a constrained region, so a
                // thread abort cannot fall between them. The catch blocks then clean up only when
                // the reference was really taken.
                Interlocked.Increment(ref zs);
                flag = true;
            }
            // Steps inside aut can replace the message, as InitializeDefaultAppDomain and
            // InitializeUninitializer do, which makes the final exception name the step that
            // failed.
            aut(p);
        }
        catch (Exception innerException)
        {
            if (flag)
            {
                CleanupAfterFailure(p, innerException);
            }
            // Cleanup runs before the message is read. If cleanup itself throws, the nested
            // exception from CleanupAfterFailure is raised instead of this one.
            ThrowModuleLoadException(GetMessage(&p->message), innerException);
        }
        catch
        {
            if (flag)
            {
                CleanupAfterFailure(p, null);
            }
            ThrowModuleLoadException(GetMessage(&p->message), null);
        }
    }

    /// <summary>
    /// Returns the string held by the iq handle. ConstructLanguageSupport must have run
    /// InitMessageHandle first.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static string GetMessage(iq* p)
    {
        nint value = new IntPtr(*(long*)p);
        GCHandle gCHandle = (GCHandle)value;
        return (string)gCHandle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static iq* SetMessage(iq* p, string t)
    {
        IntPtr intPtr = new IntPtr(*(long*)p);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Target = t;
        return p;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeMessageHandle(iq* p)
    {
        nint value = new IntPtr(*(long*)p);
        GCHandle gCHandle = (GCHandle)value;
        gCHandle.Free();
        *(long*)p = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal unsafe static iq* InitMessageHandle(iq* p)
    {
        *(long*)p = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return p;
    }

    /// <summary>
    /// A zero in aah means no lock handle has been stored yet, and the method then returns null.
    /// Otherwise the stored value is turned back into a GCHandle and returned boxed.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static ValueType GetLockHandle()
    {
        if (aah != 0)
        {
            return GCHandle.FromIntPtr(new IntPtr(aah));
        }
        return null;
    }

    /// <summary>
    /// aah is zeroed before the object goes to avj, so GetLockHandle returns null unless a nonzero
    /// value is stored after this.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void SetLockObject(object value)
    {
        aah = 0L;
        avj(value);
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLockInitialized()
    {
        return avk() != null;
    }

    /// <summary>
    /// The first reference, when IsLockInitialized is false, installs a fresh lock object and
    /// resets aai to 0, and every call adds one. Two InitializeLock calls leave aai at 2, and one
    /// TerminateLock then leaves 1 without calling avl.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void AddLockReference()
    {
        if (!IsLockInitialized())
        {
            SetLockObject(new object());
            aai = 0;
        }
        aai++;
    }

    /// <summary>
    /// Only the call that brings aai to 0 calls avl. Calls beyond the matching adds are not guarded
    /// against.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ReleaseLockReference()
    {
        aai--;
        if (aai == 0)
        {
            avl();
        }
    }

    /// <summary>
    /// Monitor.Enter throws on a null object, so the lock must be initialized first. EnterPlayer
    /// and LeavePlayer depend on this.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void EnterLock()
    {
        Monitor.Enter(avk());
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ExitLock()
    {
        Monitor.Exit(avk());
    }

    /// <summary>
    /// Enters only when a lock object exists. The result tells the caller whether TryExitLock, or
    /// ExitLock, is needed.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterLock()
    {
        bool result = false;
        if (IsLockInitialized())
        {
            EnterLock();
            result = true;
        }
        return result;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitLock()
    {
        bool result = false;
        if (IsLockInitialized())
        {
            ExitLock();
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Adds a reference and reports whether a lock object now exists. The _initatexit methods build
    /// their lists only on true.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool InitializeLock()
    {
        AddLockReference();
        return IsLockInitialized();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void TerminateLock()
    {
        ReleaseLockReference();
    }

    /// <summary>
    /// Sets up the module exit list: 256 bytes of unmanaged memory, 32 entries of 8 bytes, with
    /// begin and end both set to the encoded start so the list starts empty. It returns 0 without
    /// allocating if no lock exists.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static int _initatexit_m()
    {
        int result = 0;
        if (InitializeLock())
        {
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            // The pointer is stored encoded. aaj starts equal to aaf, marking an empty list, and
            // aag holds the entry capacity.
            aaf = EncodePointer(intPtr.ToPointer());
            aaj = aaf;
            aag = 32uL;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Builds the app-domain exit list the same way as _initatexit_m. It returns 1 even when no
    /// lock exists and nothing was allocated, so the result does not tell those cases apart.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static int _initatexit_app_domain()
    {
        if (InitializeLock())
        {
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = EncodePointer(intPtr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32uL;
        }
        return 1;
    }

    /// <summary>
    /// The module is found through the type ThisModule, so the handle is for the module that
    /// defines that type.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        return typeof(ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the function-pointer argument as a 32-bit metadata method token, resolves it in this
    /// module and returns the native entry point of that method.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
        // The cast through nint to int keeps only the low 32 bits, which is the size of a method
        // token. The resolved method is then prepared and its entry point returned.
        IntPtr functionPointer = GetThisModuleHandle().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
