/*
 * Abstract base for sources that deliver Texture2D items through OnNewDataCome, an event the
 * constructor always creates so it is never null.
 */
using UnityEngine.Events;

public abstract class CardSliderDataProvider
{
    public DataItemInComeEvent OnNewDataCome;
    public abstract void StartWork();

    public CardSliderDataProvider()
    {
        OnNewDataCome = new DataItemInComeEvent();
    }

    //主题图数据传进来后会使用该事件
    [System.Serializable]
    public class DataItemInComeEvent : UnityEvent<UnityEngine.Texture2D> { }
}
