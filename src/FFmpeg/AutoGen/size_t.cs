namespace FFmpeg.AutoGen
{
    /// <summary>
    /// Wraps one UIntPtr, so it is as wide as a pointer, as the native size_t is.
    /// </summary>
    public struct size_t
    {
        public System.UIntPtr value;
    }
}
