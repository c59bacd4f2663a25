/*
 * Builds and flips a stack of image cards spread over three containers: Top shows the current
 * card, Up holds cards still ahead and Down those already passed. ChangeToNewCategory asks the
 * factory for a provider, and each Texture2D that provider raises through OnNewDataCome becomes a
 * card via AddItem, the first into Top and the rest into Up. SlideDown and SlideUp move one card
 * between containers and re-tween every offset, and Clear slides all cards out and destroys them.
 * The firstItem flag, shared by AddItem, Clear and ChangeDataProvider, decides where the next card
 * goes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CardSliderManage : MonoBehaviour
{
    public static CardSliderManage Instance;
    CardSliderDataProviderFactory factory = new CardSliderDataProviderFactory();
    CardSliderDataProvider provider;

    /// <summary>
    /// Within Up and Down the offset grows toward sibling index 0, so the last sibling is always
    /// the card nearest Top.
    /// </summary>
    public RectTransform Top;
    public RectTransform Up;
    public RectTransform Down;
    public GameObject CardPrefab;

    /// <summary>
    /// True until the first card of a category arrives; that card goes into Top,
    /// and later ones go into Up.
    /// </summary>
    bool firstItem = true;//标识下一个要添加的item是否是新的分类的第一个item，置顶播放 要特殊处理
    float delayTime = 0.05f;

    static System.Action fv;
    void Start()
    {
        Instance = this;
    }
    public void ChangeToNewCategory(int i)
    {
       ChangeDataProvider(factory.GetProvider(i));
    }
    /// <summary>
    /// When a stack is already showing, the new provider is wired up only after Clear's animation
    /// ends, so its cards never land among the ones being destroyed. A category chosen during that
    /// animation takes its place, and the waiting provider is never wired.
    /// </summary>
    void ChangeDataProvider(CardSliderDataProvider newProvider)
    {
        if (provider != null)
        {
            // Unhooking first keeps images still arriving from the old provider out of the new
            // stack.
            provider.OnNewDataCome.RemoveListener(AddItem);
        }
        if (!firstItem)
        {
            provider = newProvider;
            // Clear resets firstItem at once, so a category picked while it animates takes the
            // else branch and wires its provider straight away.
            Clear(() =>
            {
                if (provider != newProvider)
                    return;
                newProvider.OnNewDataCome.AddListener(AddItem);
                provider = newProvider;
                provider.StartWork();
            });
        }
        else
        {
            newProvider.OnNewDataCome.AddListener(AddItem);
            provider = newProvider;
            provider.StartWork();
        }
    }

    [HideInInspector]
    public void AddItem(Texture2D img)
    {
        var newCard = Instantiate(CardPrefab);
        var rawImg = newCard.GetComponent<RawImage>();
        rawImg.texture = img;
        var rect = newCard.transform as RectTransform;

        var size = rect.sizeDelta;
        // Height follows the image's aspect at the prefab's width: a 200x100 image on a 300-wide
        // card gives w_h = 2 and height 150.
        float w_h = (img.width * 1f / img.height);
        rect.sizeDelta = new Vector2(size.x, size.x / w_h);

        int i = 0;
        if (firstItem)//占用最新一项
        {
            firstItem = false;
            newCard.transform.SetParent(Top, false);

        }
        else
        {
            newCard.transform.SetParent(Up, false);
            newCard.transform.SetSiblingIndex(0);

            // Counted after the insert, so the second card of a category gets i = 1 and settles at
            // (20, 50), the third at (40, 100).
            i = newCard.transform.parent.childCount;

        }

        int targetY = i * 50;
        // The card starts one card-width to the right at its final Y, so the tween only slides it
        // in horizontally.
        rect.anchoredPosition = new Vector2(size.x, targetY);//先移动到正确的静止位置

        int targetX = i * 20;
        rect.DOAnchorPos(new Vector2(targetX, targetY), 0.5f);

    }

    public bool SlideDown()//转动按钮
    {
        // Returning false with nothing in Up lets trySliding keep the drag going.
        if (Up.transform.childCount == 0)
            return false;
        var cur = Top.transform.GetChild(0);
        cur.SetParent(Down);
        cur.SetAsLastSibling();

        int count = Down.transform.childCount;

        for (int i = 0; i < count; i++)
        {
            var r = Down.transform.GetChild(i) as RectTransform;

            // The card just moved in is last, so it lands at (20, -50) beside Top; with three
            // cards in Down the first sits at (60, -150).
            int targetY = (count - i) * (-50);
            int targetX = (count - i) * (20);

            r.DOAnchorPos(new Vector2(targetX, targetY), 0.5f).SetEase(Ease.Linear);

        }

        var first = Up.transform.GetChild(Up.transform.childCount - 1);
        first.SetParent(Top);
        (first.transform as RectTransform).DOAnchorPos(Vector2.zero, 0.5f).SetEase(Ease.Linear);


        int upCount = Up.transform.childCount;

        for (int i = 0; i < upCount; i++)
        {
            var r = Up.transform.GetChild(i) as RectTransform;

            int targetY = (upCount - i) * (50);
            int targetX = (upCount - i) * (20);

            r.DOAnchorPos(new Vector2(targetX, targetY), 0.5f).SetEase(Ease.Linear);

        }
        return true;
    }

    public bool SlideUp()
    {
        if (Down.transform.childCount == 0)
            return false;
        var cur = Top.transform.GetChild(0);
        // Appended as Up's last sibling, the old top card becomes the nearest waiting card at (20,
        // 50).
        cur.SetParent(Up);


        int count = Up.transform.childCount;

        for (int i = 0; i < count; i++)
        {
            var r = Up.transform.GetChild(i) as RectTransform;
            int targetY = (count - i) * (50);
            int targetX = (count - i) * (20);

            r.DOAnchorPos(new Vector2(targetX, targetY), 0.5f).SetEase(Ease.Linear);
        }

        int downcount = Down.transform.childCount;



        var first = Down.transform.GetChild(downcount - 1);
        first.SetParent(Top);
        (first.transform as RectTransform).DOAnchorPos(Vector2.zero, 0.5f).SetEase(Ease.Linear);


        // Leaves out the card just sent to Top, so the remaining Down cards close the gap.
        downcount--;
        for (int i = 0; i < downcount; i++)
        {
            var r = Down.transform.GetChild(i) as RectTransform;
            int targetY = (downcount - i) * (-50);
            int targetX = (downcount - i) * (20);

            r.DOAnchorPos(new Vector2(targetX, targetY), 0.5f).SetEase(Ease.Linear);

        }
        return true;
    }
    public void Clear(System.Action onComplete)
    {
        firstItem = true;
        RenderChangingDetecter.Instance.RenderingChange(0.3f);
        var first = Top.GetChild(0) as RectTransform;
        float time = 0.25f;
        for (int i = 0; i < Up.transform.childCount; i++)
        {
            var r = Up.transform.GetChild(i) as RectTransform;
            // Each card slides right to the top card's width, keeping its y, then destroys itself.
            r.DOAnchorPos(new Vector2(first.sizeDelta.x, r.anchoredPosition.y), time).OnComplete(() =>
             {
                 GameObject.Destroy(r.gameObject);
             });

        }
        for (int i = 0; i < Down.transform.childCount; i++)
        {
            var r = Down.transform.GetChild(i) as RectTransform;
            r.DOAnchorPos(new Vector2(first.sizeDelta.x, r.anchoredPosition.y), time).OnComplete(() =>
             {
                 GameObject.Destroy(r.gameObject);

             });

        }
        // The top card's 0.3s tween outlasts the 0.25s ones, so onComplete runs after the other
        // cards have been destroyed.
        first.DOAnchorPos(new Vector2(first.sizeDelta.x, first.anchoredPosition.y), 0.3f).OnComplete(() =>
        {
            GameObject.Destroy(first.gameObject);
            onComplete.Invoke();
        });


    }

    // Update is called once per frame
    void Update()
    {
        // Clearing leaves the provider hooked, and with firstItem reset its next image becomes the
        // new top card.
        if (Input.GetKeyDown(KeyCode.K))
        {
            Clear(() => { });
        }
    }
}
