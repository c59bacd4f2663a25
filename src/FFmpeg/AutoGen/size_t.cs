namespace FFmpeg.AutoGen
{
    /// <summary>
    /// Wraps one uint, so it is 32 bits wide on every platform.
    /// </summary>
    public struct size_t
    {
        public uint value;
    }
}
