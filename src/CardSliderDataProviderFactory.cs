/*
 * Maps a tag index to a card-slider data provider, building a new instance on every call.
 */
using System;
using UnityEngine;

public class CardSliderDataProviderFactory{
    public CardSliderDataProviderFactory() { }

    /// <summary>
    /// 创建主题图
    /// </summary>
    /// <param name="i">第几个tag下的主题图 0其他 1食物 2车 3网红脸</param>
    /// <returns></returns>
    public CardSliderDataProvider GetProvider(int i)
    {
        // Only index 1 yields HotImageDataProvider, while 0, 2 and 3 all get
        // TopRollImageDataProvider.
        switch (i)
        {
            case 0:
                return new TopRollImageDataProvider();
            case 1:
                return new HotImageDataProvider();
            case 2:
                return new TopRollImageDataProvider();
            case 3:
                return new TopRollImageDataProvider();
            // Any other index, such as -1 or 4, throws a bare Exception with no message.
            default:
                throw new Exception();
        }
    }
}
