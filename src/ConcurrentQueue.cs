using System.Threading;

/// <summary>
/// Ring buffer of MaxSize slots. Both indices start at -1 so that the first Increment lands on slot
/// 0.
/// </summary>
public class ConcurrentQueue<T>
{
    T[] buff;

    /// <summary>
    /// 当前写入位置
    /// </summary>
    public int WriteIndex;
    /// <summary>
    /// 最大写入索引
    /// </summary>
    public int MaxSize;
    /// <summary>
    /// 当前读取位置
    /// </summary>
    public int ReadIndex;

    public ConcurrentQueue(int size = 1024)
    {
        this.MaxSize = size;
        this.buff = new T[this.MaxSize];
        this.WriteIndex = -1;
        this.ReadIndex = -1;
    }

    /// <summary>
    /// 入列
    /// </summary>
    /// <param name="v"></param>
    public void Enqueue(T v)
    {
        // The reset, the Increment and the store run under one lock, so two writers can't both pass
        // the last slot, and a reader never sees an index whose value is not stored yet.
        lock (this.buff)
        {
            // Once WriteIndex reaches the last slot it is set back to -1, so the following Increment
            // wraps to slot 0 instead of running past the array.
            Interlocked.CompareExchange(ref this.WriteIndex, -1, this.MaxSize - 1); //当WriteIndex到达MaxSize时归零
            int newWriteIndex = Interlocked.Increment(ref this.WriteIndex);//原子操作自增WriteIndex
            this.buff[newWriteIndex] = v;//原子操作在newWriteIndex位置赋值
        }
    }

    /// <summary>
    /// 出列
    /// </summary>
    /// <returns></returns>
    public T Dequeue()
    {
        lock (this.buff)
        {
            // A higher WriteIndex means unread items with no wrap. A lower one means the writer has
            // wrapped, and reading first runs on to the end of the array.
            if (this.WriteIndex > this.ReadIndex)
            {
                Interlocked.CompareExchange(ref this.ReadIndex, -1, this.WriteIndex);
                int newReadIndex = Interlocked.Increment(ref this.ReadIndex);
                T result = this.buff[newReadIndex];//原子操作在newReadIndex位置取值
                this.buff[newReadIndex] = default(T);//将出列数据置默认
                return result;
            }

            if (this.WriteIndex < this.ReadIndex)
            {
                Interlocked.CompareExchange(ref this.ReadIndex, -1, this.MaxSize - 1);
                int newReadIndex = Interlocked.Increment(ref this.ReadIndex);
                T result = this.buff[newReadIndex];//原子操作在newReadIndex位置取值
                this.buff[newReadIndex] = default(T);//将出列数据置默认
                return result;
            }
            // Equal indices mean nothing to read, and default(T) is returned.
            return default(T);
        }
    }

}
