// FFmpeg 5.1 types as the module sees them. Opaque where only pointers pass; where the module
// reads fields, the leading fields of Debian's 5.1 headers, in their order.

internal enum AVMediaType { AVMEDIA_TYPE_UNKNOWN = -1, AVMEDIA_TYPE_VIDEO, AVMEDIA_TYPE_AUDIO, AVMEDIA_TYPE_DATA, AVMEDIA_TYPE_SUBTITLE }

/// <summary>
/// Only AV_CODEC_ID_NONE is named. The codec_id values read from a stream's parameters go unchanged
/// to avcodec_find_decoder.
/// </summary>
internal enum AVCodecID { AV_CODEC_ID_NONE }

/// <summary>
/// AV_PIX_FMT_BGRA is the format the video thread scales every picture into, at 4 bytes a pixel.
/// DisplayPicture copies rows of width × 4 bytes on that basis.
/// </summary>
internal enum AVPixelFormat { AV_PIX_FMT_NONE = -1, AV_PIX_FMT_BGRA = 28 }

/// <summary>
/// AV_SAMPLE_FMT_S16 is the output format of the resampler. The audio code therefore counts 2 bytes
/// a sample a channel, so 44100 Hz stereo is 176400 bytes a second.
/// </summary>
internal enum AVSampleFormat { AV_SAMPLE_FMT_NONE = -1, AV_SAMPLE_FMT_S16 = 1 }

/// <summary>
/// AV_ROUND_UP makes the output sample estimate in DecodeAudio round up, so the buffer is never one
/// sample short.
/// </summary>
internal enum AVRounding { AV_ROUND_ZERO, AV_ROUND_UP = 3 }

/// <summary>
/// A time base as a fraction. Seconds turns a timestamp into seconds as timestamp × num ÷ den, so
/// pts 180000 at 1/90000 gives 2.0 s.
/// </summary>
internal struct AVRational
{
    internal int num;
    internal int den;
}

internal struct AVCodec { }

internal struct AVCodecContext { }

internal struct AVDictionary { }

internal struct AVFilter { }

internal struct AVFilterContext { }

internal struct AVFilterGraph { }

internal struct AVInputFormat { }

internal struct SwrContext { }

internal struct SwsContext { }

internal struct SwsFilter { }

/// <summary>
/// Only buffer is read. It is the context's current buffer, which abz releases in place of the one
/// first handed to avio_alloc_context.
/// </summary>
internal unsafe struct AVIOContext
{
    internal void* av_class;
    internal byte* buffer;
}

/// <summary>
/// The module reads codec_type, codec_id, width, height, channels and sample_rate through this
/// pointer. Every field before sample_rate must keep its size and order, or those reads land on the
/// wrong bytes.
/// </summary>
internal unsafe struct AVCodecParameters
{
    internal AVMediaType codec_type;
    internal AVCodecID codec_id;
    internal uint codec_tag;
    internal byte* extradata;
    internal int extradata_size;
    internal int format;
    internal long bit_rate;
    internal int bits_per_coded_sample;
    internal int bits_per_raw_sample;
    internal int profile;
    internal int level;
    internal int width;
    internal int height;
    internal AVRational sample_aspect_ratio;
    internal int field_order;
    internal int color_range;
    internal int color_primaries;
    internal int color_trc;
    internal int color_space;
    internal int chroma_location;
    internal int video_delay;
    internal ulong channel_layout;
    internal int channels;
    internal int sample_rate;
}

/// <summary>
/// ReadThread allocates each packet with av_mallocz(sizeof(AVPacket)), so this layout's size is the
/// size of that block. stream_index, pts and duration are read from it.
/// </summary>
internal unsafe struct AVPacket
{
    internal void* buf;
    internal long pts;
    internal long dts;
    internal byte* data;
    internal int size;
    internal int stream_index;
    internal int flags;
    internal void* side_data;
    internal int side_data_elems;
    internal long duration;
    internal long pos;
    internal void* opaque;
    internal void* opaque_ref;
    internal AVRational time_base;
}

/// <summary>
/// attached_pic is an AVPacket held by value. Its layout therefore sets the offset of codecpar,
/// which OpenCodec, OpenPlayer and the stream switch read; time_base feeds Seconds.
/// </summary>
internal unsafe struct AVStream
{
    internal int index;
    internal int id;
    internal void* priv_data;
    internal AVRational time_base;
    internal long start_time;
    internal long duration;
    internal long nb_frames;
    internal int disposition;
    internal int discard;
    internal AVRational sample_aspect_ratio;
    internal AVDictionary* metadata;
    internal AVRational avg_frame_rate;
    internal AVPacket attached_pic;
    internal void* side_data;
    internal int nb_side_data;
    internal int event_flags;
    internal AVRational r_frame_rate;
    internal AVCodecParameters* codecpar;
}

/// <summary>
/// adq cycles through stream_index[0 … nb_stream_indexes − 1] to stay within the video's program.
/// </summary>
internal unsafe struct AVProgram
{
    internal int id;
    internal int flags;
    internal int discard;
    internal uint* stream_index;
    internal uint nb_stream_indexes;
}

/// <summary>
/// start is in the chapter's own time_base. ads compares it with the clock through av_compare_ts
/// and rescales it to microseconds for the seek.
/// </summary>
internal struct AVChapter
{
    internal long id;
    internal AVRational time_base;
    internal long start;
    internal long end;
}

/// <summary>
/// OpenPlayer sets pb to the custom AVIO context before avformat_open_input, so FFmpeg reads from
/// the .NET stream. streams, programs and chapters are arrays of nb_streams, nb_programs and
/// nb_chapters pointers.
/// </summary>
internal unsafe struct AVFormatContext
{
    internal void* av_class;
    internal AVInputFormat* iformat;
    internal void* oformat;
    internal void* priv_data;
    internal AVIOContext* pb;
    internal int ctx_flags;
    internal uint nb_streams;
    internal AVStream** streams;
    internal sbyte* url;
    internal long start_time;
    internal long duration;
    internal long bit_rate;
    internal uint packet_size;
    internal int max_delay;
    internal int flags;
    internal long probesize;
    internal long max_analyze_duration;
    internal byte* key;
    internal int keylen;
    internal uint nb_programs;
    internal AVProgram** programs;
    internal AVCodecID video_codec_id;
    internal AVCodecID audio_codec_id;
    internal AVCodecID subtitle_codec_id;
    internal uint max_index_size;
    internal uint max_picture_buffer;
    internal uint nb_chapters;
    internal AVChapter** chapters;
}

/// <summary>
/// data is declared as 8-byte integers, one for each plane pointer. VideoThread casts it to byte**
/// for sws_scale, and the audio path reads the samples through extended_data.
/// </summary>
internal unsafe struct AVFrame
{
    internal fixed long data[8];
    internal fixed int linesize[8];
    internal byte** extended_data;
    internal int width;
    internal int height;
    internal int nb_samples;
    internal int format;
    internal int key_frame;
    internal int pict_type;
    internal AVRational sample_aspect_ratio;
    internal long pts;
}

/// <summary>
/// DecodeSubtitle prefers text and falls back to the ASS line, whose override blocks AssText
/// strips.
/// </summary>
internal unsafe struct AVSubtitleRect
{
    internal int x;
    internal int y;
    internal int w;
    internal int h;
    internal int nb_colors;
    internal fixed long data[4];
    internal fixed int linesize[4];
    internal int type;
    internal sbyte* text;
    internal sbyte* ass;
}

/// <summary>
/// The display times are milliseconds after the packet's pts. An end_display_time of 0 makes
/// DecodeSubtitle end the subtitle at the packet's pts plus its duration.
/// </summary>
internal unsafe struct AVSubtitle
{
    internal ushort format;
    internal uint start_display_time;
    internal uint end_display_time;
    internal uint num_rects;
    internal AVSubtitleRect** rects;
    internal long pts;
}
