/*
 * Declares the cdecl delegate types that FFmpeg and SDL call back through, together with native
 * imports from avformat, avutil, swscale, SDL2 and SDL2_ttf. The callbacks follow one pattern: the
 * player hands each one to native code as a function pointer, with the player or the stream
 * wrapper as the opaque or userdata pointer that comes back to it.
 */
using System.Runtime.InteropServices;

// Functions that the player needs beside the ones Module1.cs declares, and the callbacks that
// FFmpeg and SDL call back into.
internal unsafe partial class Module1
{
    /// <summary>
    /// The shape of FFmpeg's AVIO read callback: fill buffer with up to size bytes and return the
    /// count or a negative error. ReadStreamPacket implements it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ReadPacketFunction(void* opaque, byte* buffer, int size);

    /// <summary>
    /// whence follows lseek's values, plus AVSEEK_SIZE as a request for the length alone.
    /// SeekStream implements it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate long SeekFunction(void* opaque, long offset, int whence);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ThreadFunction(void* data);

    /// <summary>
    /// SDL calls this on its own audio thread, asking for exactly len bytes in stream. FillAudio
    /// implements it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void AudioCallback(void* userdata, byte* stream, int len);

    /// <summary>
    /// A writeFlag of 0 with a null write callback makes the context read-only; seek may be null
    /// for unseekable input.
    /// </summary>
    [DllImport("avformat", CallingConvention = CallingConvention.Cdecl)]
    internal static extern AVIOContext* avio_alloc_context(byte* buffer, int size, int writeFlag, void* opaque, ReadPacketFunction read, void* write, SeekFunction seek);

    [DllImport("avformat", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void avio_context_free(AVIOContext** s);

    [DllImport("avutil", CallingConvention = CallingConvention.Cdecl)]
    internal static extern AVFrame* av_frame_alloc();

    /// <summary>
    /// Takes the variable's address so the frame pointer is set to null after freeing.
    /// </summary>
    [DllImport("avutil", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void av_frame_free(AVFrame** frame);

    [DllImport("swscale", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void sws_freeContext(SwsContext* context);

    [DllImport("SDL2", CallingConvention = CallingConvention.Cdecl)]
    internal static extern SDL_Thread* SDL_CreateThread(ThreadFunction fn, sbyte* name, void* data);

    [DllImport("SDL2", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void SDL_DestroyMutex(SDL_mutex* mutex);

    [DllImport("SDL2", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void SDL_DestroyCond(SDL_cond* cond);

    [DllImport("SDL2", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void SDL_DestroyWindow(SDL_Window* window);

    [DllImport("SDL2", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void SDL_DestroyRenderer(SDL_Renderer* renderer);

    [DllImport("SDL2", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void SDL_DestroyTexture(SDL_Texture* texture);

    [DllImport("SDL2", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void SDL_FreeSurface(SDL_Surface* surface);

    [DllImport("SDL2_ttf", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void TTF_CloseFont(_TTF_Font* font);
}
