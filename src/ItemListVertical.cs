/*
 * Drives a vertically scrolling, paged menu list for any item component T. Items are instantiated
 * once as rows under itemParent, and scrolling moves that parent rather than the rows. Two indices
 * carry the state: currentListIndex is the selected item in the whole list, and currentCursorIndex
 * is its row on the visible page, so the page's first item is their difference. Subclasses supply
 * LoadMenuItem and SetMenuItem, and Reload runs load, create, set and CalcScroll in that order.
 * Keyboard, hover and scroll bar input each update the indices, then move cursor, list and scroll
 * bar to match.
 */
namespace BRIMELIN {
using UnityEngine;

/// <summary>
/// アイテムリスト　垂直方向
/// </summary>
public abstract class ItemListVertical< T > : MonoBehaviour where T : MonoBehaviour {
    /// <summary>
    /// When false, ScrollMenu snaps itemParent to its target instead of tweening it there.
    /// </summary>
    [SerializeField]
    private bool isAnimEnable = true;
    public T[] MenuItems {
        get{ return menuItems; }
    }
    public int CreateArrayLength {
        get{ return createArrayLength; }
        set{ createArrayLength = value; }
    }
    public int CurrentListIndex {
        get{ return currentListIndex; }
    }
    public int CurrentCursorIndex {
        get{ return currentCursorIndex; }
    }
    public int ItemNum {
        get{ return itemNum; }
    }
    public MenuScrollBar ScrollBar {
        get{ return scrollBar; }
    }

    protected Vector3 DefaultCursorOffset {
        get{ return defaultCursorOffset; }
    }

    /// <summary>
    /// When false, ScrollMenu never starts the fade on the row that leaves the page.
    /// </summary>
    [SerializeField]
    private bool isFadeEnable = true;

    protected T[] menuItems;

    /// <summary>
    /// Also the jump size of UpdateListHorizontal; GetItemMax caps it by the list length.
    /// </summary>
    [SerializeField]
    protected int itemNum = 7;       //１ページに表示可能なアイテムの数

    /// <summary>
    /// Row offset below the page top at which FadeAnimation picks the item to fade when the list
    /// scrolls up.
    /// </summary>
    [SerializeField]
    protected int fadeNum = 7;

    [SerializeField]
    protected int currentListIndex;     //現在ドラゴンにあげるアイテムのリスト番号

    /// <summary>
    /// Row of the cursor inside the visible page, 0 at the top; the page's first item is
    /// currentListIndex minus this value.
    /// </summary>
    [SerializeField]
    protected int currentCursorIndex;   //現在ページ番号

    /// <summary>
    /// Local-space distance between rows, shared by row placement, cursor offsets and list
    /// scrolling so all three stay aligned.
    /// </summary>
    [SerializeField]
    protected int interval = 80;        //1アイテム当たりの更新幅

    [SerializeField]
    protected LocalizedTextReference textReference;

    [SerializeField]
    protected MenuScrollBar scrollBar;

    [SerializeField]
    protected GameObject itemPrefab;

    [SerializeField]
    protected Transform itemParent;

    [SerializeField]
    protected RectTransform cursor;

    [SerializeField]
    protected RectTransform cursorBack;

    /// <summary>
    /// Replaced in Awake by the cursor's scene position; ResetCursorPos and Initialize measure rows
    /// from it.
    /// </summary>
    private Vector3 defaultCursorOffset = new Vector3(41f, 44f, 0f);

    /// <summary>
    /// Also replaced in Awake; the list parent sits here when item 0 is the page top and rises one
    /// interval per item scrolled past.
    /// </summary>
    private Vector3 defaultItemParentOffset = new Vector3(0f, 0f, 0f);


    // メニューアイテムなどに入れ替えるとき
    [SerializeField]
    private int mouseOverlapMenuCursorIndex = -1;// マウスでカーソルを入れ替えるの基準
    /// <summary>
    /// Created by the first CreateMenuItemObject and resized on each rebuild; it maps each row's
    /// MouseOverlapMenu to its index for hover and click lookups.
    /// </summary>
    protected MouseOverlapMenuCursorSelector mouseOverlapMenuCursorSelector; 

    //------------------------------------------------
    // メニューアイテム配列を作る際に使用する変数
    private int createArrayLength; 

    /// <summary>
    /// 抽象メソッド
    /// メニューアイテムを読み込む
    /// 呼び出し元
    /// Reload
    /// </summary>
    abstract protected void LoadMenuItem();

    /// <summary>
    /// 抽象メソッド
    /// メニューアイテム配列を作った上でアイテムの情報をセットする
    /// 呼び出し元
    /// UpdateCursor
    /// CalcScroll
    /// Reload
    /// </summary>
    abstract protected void SetMenuItem();


    /// <summary>
    /// リスト全体を1〜Nのリスト内の位置を考慮して
    /// スクロールさせる
    /// </summary>
    /// <param name="index">インデックス数</param>
    /// <param name="itemCount">アイテムの数</param>
    public virtual void SetStartIndex( int index , int itemCount )
    {
        //　安全装置
        index = index < itemCount ? index : itemCount - 1;
        // Clamps to 0..itemCount-1; with itemCount 0 the first step gives -1 and this one lifts it
        // to 0.
        index = index >= 0 ? index : 0;

        //　一応求めておく
        if( ( index + itemNum ) <= itemCount )
        {
            //　通常の場合
            currentListIndex = index;
            // The chosen item becomes the first row of the page.
            currentCursorIndex = 0;
        }
        else
        {
            //　表示しきれないアイテムがある場合

            //　下位カーソルの場所
            int lowerPageMax = itemCount - index;

            //　表示していないアイテムの数
            int oddNum = ItemNum - lowerPageMax;

            currentListIndex = index;
            // Example with itemNum 7, itemCount 10, index 8: lowerPageMax is 2 and oddNum 5, so
            // the page shows items 3 to 9 and the cursor sits on row 5 at item 8.
            currentCursorIndex = oddNum;
        }

        //　メニューをセットする
        SetMenuItem();

        //　スクロールを再計算する
        CalcScroll();
    }


    /// <summary>
    /// カーソルを画面マウス座標と同じ位置を計算し返します
    /// ※世界座標系に変換してるわけではないので3DはNGかも
    /// </summary>
    /// <returns>The anchored position.</returns>
    public Vector3 CursorAnchoredPos()
    {
        // Starts from the cursor's anchored position and adds each ancestor's, stopping before the
        // root transform or at the first ancestor without a RectTransform, so the root's own
        // offset is never included.
        var v = cursor.anchoredPosition3D;

        var trans = cursor.parent;
        while ( trans )
        {
            if ( trans.parent == null )
            {
                break;
            }

            var go = trans.gameObject;
            var re = go.GetComponent<RectTransform>();
            if ( re == null )
            {
                break;
            }

            var pos = re.anchoredPosition3D;
            v += pos;

            trans = trans.parent;
        }
        return v;
    }


    /// <summary>
    /// アイテムリストを上下に更新します
    /// </summary>
    public virtual bool UpdateListVertical()
    {
        // An empty or unbuilt list leaves both indices untouched.
        if ( menuItems == null || menuItems.Length <= 0 )
        {
            return false;
        }
        var oldListIndex = currentListIndex;        

        var sign = InputHelper.Vertical.Current;

        // Zero or positive input moves the selection up one item; negative input moves it down.
        currentListIndex = sign >= 0 ? --currentListIndex : ++currentListIndex;


        //　リストがループする
        currentListIndex = ( currentListIndex + menuItems.Length ) % menuItems.Length;

        // The modulo above wraps the index: with 10 items, going up from 0 gives 9. The cursor
        // delta is in rows, +1 meaning down, so its sign is the opposite of the input's.
        var dir = sign < 0 ? 1 : -1;
        UpdateCursor( dir );

        // With a single item the wrap lands on the same index, so this reports false.
        return oldListIndex != currentListIndex;
    }


    /// <summary>
    /// アイテムリストを左右に更新します
    /// </summary>
    public virtual bool UpdateListHorizontal()
    {
        // リストがないよ
        if ( menuItems == null || menuItems.Length <= 0 )
        {
            return false;
        }

        var sign = InputHelper.Horizontal.Current;       
        // Negative input pages back by itemNum items; any other value pages forward.
        var val  = sign < 0 ? -1 : 1; // 矢印と逆

        var itemMax = GetItemMax();   // リストの個数を返す

        int oldListIndex = currentListIndex;

        currentListIndex += val * itemNum;

        // itemNo is the new page's first item, clamped to 0..Length-itemMax while the cursor row
        // is kept. Example: 20 items, itemNum 7, row 2, index 16 jumps to 23; page top 21 is
        // clamped to 13 and the index becomes 15.
        int itemNo = currentListIndex - currentCursorIndex;
        if ( itemNo >= ( menuItems.Length - itemMax ) )
        {
            itemNo = menuItems.Length - itemMax;
            currentListIndex = itemNo + currentCursorIndex;
        }
        else if ( itemNo < 0 )
        {
            itemNo = 0;
            currentListIndex = currentCursorIndex;
        }

        // Horizontal paging never fades and tweens for a fixed 0.25 seconds; the cursor itself
        // does not move.
        ScrollMenu( itemNo , val, false, false );

        scrollBar.CalcBarRect( menuItems.Length , itemMax , itemNo );
        return oldListIndex != currentListIndex;
    }


    /// <summary>
    /// パラメーター変更したとき
    /// 1ページに表示するアイテムの数など
    /// </summary>
    public virtual void CalcScroll()
    {
        // Re-derives page and cursor placement from the two indices without animation;
        // SetStartIndex, Reload and UpdateScrollBarClick call it after the selection jumps.
        if ( menuItems == null )
        {
            return;
        }

        //　リストの総数
        int listLength = menuItems.Length;

        //　スクロール後のインデックス番号を求める
        int bottomIndex = currentListIndex - currentCursorIndex;

        //　列挙する数よりカーソルが下になっていないか確認する
        if ( listLength >= itemNum && bottomIndex + itemNum > listLength )
        {
            //　はみ出しています

            //　アイテムリストの表示可能な一番下
            int index = listLength - itemNum;

            //　補正分
            int dist = bottomIndex - index;

            //　ドラゴンにあげるアイテムのリスト番号を補正する
            currentListIndex -= dist;

            //　描画を補正する
            bottomIndex -= dist;
        }

        //　ボトムインデックスを再計算する
        currentListIndex = currentListIndex >= 0 ? currentListIndex : 0;
        // bottomIndex holds the page's first item. When a list of at least itemNum items would
        // show past its end, the block above slides page and selection back together and keeps the
        // row: 10 items, itemNum 7, index 8 on row 0 shifts by 5 to index 3.
        bottomIndex = bottomIndex >= 0 ? bottomIndex : 0;

        if ( currentCursorIndex > currentListIndex )
        {
            // The cursor row cannot exceed the selected index, because the page cannot start
            // before item 0.
            currentCursorIndex = currentListIndex;
        }

        // カーソルを再計算する
        var localPos = ResetCursorPos();

        // The cursor is already placed; the parent is snapped, not tweened, to its default plus
        // one interval per item above the page.
        itemParent.localPosition = defaultItemParentOffset;

        localPos = itemParent.localPosition;

        //　下端のアイテム番号から位置を割り出す
        localPos.y += bottomIndex * interval;
        itemParent.localPosition = localPos;

        //　スクロールバーを再計算
        scrollBar.CalcBarRect( listLength , itemNum , bottomIndex );
    }


    /// <summary>
    /// Whatever positions the cursor and item parent hold at Awake become the defaults for all
    /// later placement.
    /// </summary>
    protected virtual void Awake()
    {
        // 初期位置調整
        defaultCursorOffset        = cursor.localPosition;
        defaultItemParentOffset    = itemParent.localPosition;
    }


    /// <summary>
    /// メニューアイテムのオブジェクトを作成して配列に入れる
    /// </summary>
    protected virtual void CreateMenuItemObject()
    {
        // メニューアイテム配列を一度リセットする
        CheckMenuItemArray();

        // 表示するメニューアイテム配列を作る
        menuItems = new T[ createArrayLength ];

        // マウスで選ぶためのホルダーを足りなければ追加
        if( mouseOverlapMenuCursorSelector == null )
        {
            // The selector survives rebuilds and is only resized to the new length.
            mouseOverlapMenuCursorSelector = new MouseOverlapMenuCursorSelector();
        }
        // The row count is whatever createArrayLength holds now; Reload runs LoadMenuItem just
        // before this method.
        mouseOverlapMenuCursorSelector.Resize( createArrayLength );

        for ( int i = 0 ; i < menuItems.Length; ++i) 
        {
            //　アイテムを作る           
            GameObject go = (GameObject)Object.Instantiate( itemPrefab , Vector3.zero ,Quaternion.identity );
            // With worldPositionStays false, the zero position from Instantiate becomes the local
            // one, so row i ends up i intervals below itemParent's origin.
            go.transform.SetParent( itemParent , false);
            //　位置を調整する
            Vector3 localPos               = go.transform.localPosition;
            localPos.y                    -= i * interval;
            go.transform.localPosition = localPos;
            //　アイテムの情報を更新
            menuItems[ i ]              = go.GetComponent< T >();

            //　マウスで選ぶためのホルダーを登録する
            var selector                   = go.GetComponentInChildren< MouseOverlapMenu >();
            // Each row's child MouseOverlapMenu is registered under the row index, which the hover
            // and click queries later return as list indices.
            mouseOverlapMenuCursorSelector.Add( selector , i );
        }
    }


    /// <summary>
    /// アイテム最大数取得
    /// スクロール計算の都合で、
    /// １ページのアイテム表示数とリスト数が同じ場合、
    /// 表示数が１ページのアイテム表示数でないとおかしくなる
    /// </summary>
    /// <returns>The item max.</returns>
    protected virtual int GetItemMax()
    {
        // Example: itemNum 7 with 4 items gives 4, so page-end checks and scroll bar sizes count
        // only rows that exist.
        return itemNum <= menuItems.Length ? itemNum : menuItems.Length;
    }


    /// <summary>
    ///　フェードアニメーション
    /// </summary>
    protected virtual void FadeAnimation( int sign , int index )
    {
        // Scrolling down fades the item just above the new page top; scrolling up fades the item
        // fadeNum rows below it, the one leaving the bottom when fadeNum equals itemNum.
        int itemNo = sign >= 0 ? index - 1 : index + fadeNum;

        if ( itemNo < 0 || itemNo >= menuItems.Length )
        {
            return;
        }

        // The fade lasts one vertical key-repeat interval, like the scroll tween; SetAlpha
        // receives each value from 1 to 0, and the completion call passes 1 so the row ends fully
        // opaque.
        var spinSpeed = InputHelper.Vertical.Interval;

        GameObject go = menuItems[itemNo].gameObject;
        iTween.ValueTo( go , iTween.Hash( 
            "from" , 1f , 
            "to" , 0f , 
            "easetype" , iTween.EaseType.easeOutQuad , 
            "time" , spinSpeed , 
            "onupdate" , "SetAlpha" , 
            "oncomplete" , "SetAlpha" , 
            "oncompleteparams" , 1f ,
            "ignoretimescale" , PauseManager.IsPaused
        ));
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected virtual void Reload()
    {
        // A running scroll tween is stopped first so it cannot keep moving itemParent after
        // CalcScroll has placed it.
        iTween.Stop( itemParent.gameObject );

        // Order matters: data is loaded, rows are rebuilt, SetMenuItem fills them, then CalcScroll
        // places cursor, list and scroll bar.
        LoadMenuItem();
        CreateMenuItemObject();
        SetMenuItem();
        CalcScroll();
    }


    /// <summary>
    /// 使用前に初期化を行う
    /// </summary>
    protected virtual void Initialize()
    {
        // Selection returns to the first item, and cursor, its backing and the list snap to their
        // defaults before the rebuild.
        currentListIndex   = 0;
        currentCursorIndex = 0;

        SetCursorPos ( defaultCursorOffset );
        itemParent.localPosition = defaultItemParentOffset;

        Reload();
    }


    /// <summary>
    /// メニューアイテム配列を消して初期化する
    /// </summary>
    protected virtual void CheckMenuItemArray()
    {
        // そもそもnullなら何もしない
        if ( menuItems != null )
        {
            for ( int i = 0; i < menuItems.Length; ++i )
            {
                // Only the row objects are destroyed; CreateMenuItemObject replaces the array
                // right after.
                Object.Destroy ( menuItems[i].gameObject );
            }

            menuItems.Initialize();
        }
    }

    /// <summary>
    /// カーソルを更新
    /// </summary>
    /// <param name="sign">Sign.</param>
    protected virtual void UpdateCursor( int sign )
    {
        // sign is a row delta, +1 meaning down; moving past the page top or bottom either scrolls
        // the list one step or, after a wrap, jumps to the far page.
        currentCursorIndex += sign;

        var itemMax  = GetItemMax();   // リストの個数を返す
        int listSize = menuItems.Length;


        if ( currentCursorIndex < 0 )
        {
            // 上位カーソル
            if ( currentListIndex == listSize - 1 )
            {

                // The index wrapped from the first item to the last: the last page is shown
                // without fade, the cursor goes to the bottom row, and sign becomes itemMax-1 so
                // it slides down past every row. Example: 10 items, itemMax 7 gives page top 3 and
                // sign 6.
                ScrollMenu( currentListIndex - ( itemMax - 1 ) , sign, false );
                scrollBar.CalcBarRect( listSize , itemMax , currentListIndex  - ( itemMax - 1 ) );

                currentCursorIndex = itemMax - 1;
                sign  *= - ( itemMax - 1 );
            }
            else
            {
                // Ordinary step above the page: the page starts at the new index with a fade, and
                // sign 0 keeps the cursor still while the list moves.
                ScrollMenu( currentListIndex , sign, true );
                scrollBar.CalcBarRect( listSize , itemMax , currentListIndex );

                currentCursorIndex = 0;
                sign  = 0;
            }
        }
        else if ( currentCursorIndex >= itemMax )
        {
            // 下位カーソル
            if ( currentListIndex == 0 )
            {
                // Wrapped from the last item to the first: page top 0, cursor to row 0, and sign 1
                // becomes -(itemMax-1) so the cursor moves up past every row.
                ScrollMenu( currentListIndex , sign, false );
                scrollBar.CalcBarRect( listSize , itemMax , currentListIndex );

                currentCursorIndex = 0;
                sign  *= - ( itemMax - 1 );
            }
            else
            {
                // Ordinary step below the page: the new index becomes the bottom row, so the page
                // starts itemMax-1 items earlier.
                ScrollMenu( currentListIndex - ( itemMax - 1 ) , sign, true );
                scrollBar.CalcBarRect( listSize , itemMax , currentListIndex - ( itemMax - 1 ) );

                currentCursorIndex = itemMax - 1;
                sign  = 0;
            }
        }


        // カーソルを更新
        Vector3 v = cursor.localPosition;
        // A positive sign lowers y by that many intervals, moving the cursor down that many rows.
        v.y     -= sign * interval;
        SetCursorPos( v );
    }


    /// <summary>
    /// スクロール分だけアイテムを動かす
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="sign">Sign.</param>
    private void ScrollMenu( int index , int sign, bool isFade, bool isVertical = true )
    {
        // The target is absolute, the default raised by index intervals, so item index lines up
        // with row 0 whatever the current position.
        Vector3 v = defaultItemParentOffset;

        v.y += index * interval;

        // ignoretimescale follows PauseManager.IsPaused, so a tween started during a pause still
        // runs.
        var spinSpeed = isVertical ? InputHelper.Vertical.Interval : 0.25f;

        if ( isAnimEnable )
        {
            iTween.MoveTo( itemParent.gameObject , iTween.Hash( 
                "position" , v , 
                "islocal" , true , 
                "easetype" , iTween.EaseType.easeInOutSine , 
                "time" , spinSpeed ,
                "ignoretimescale" , PauseManager.IsPaused
            ));
        }
        else
        {            
            itemParent.localPosition = v;
        }

        if ( isFade && isFadeEnable )
        {
            FadeAnimation( sign , index );   
        }
    }


    ///--------------------------------------
    /// <summary>
    /// カーソル位置の初期化
    /// </summary>
    private void SetCursorPos( Vector3 pos )
    {
        // Either target may be unassigned; cursorBack always follows the cursor.
        if ( cursor )
        {
            cursor.localPosition = pos;
        }

        if ( cursorBack )
        {
            cursorBack.localPosition = pos;
        }
    }


    /// <summary>
    /// マウスで選べる部分のカーソル位置更新１
    /// </summary>
    public bool UpdateMouseOverlapCursorIndex( bool mouseDown = false )
    {
        //　アイテムスクロール中なら操作を抑制
        var iTweenComponent = itemParent.gameObject.GetComponent<iTween>();
        // iTween adds a component to the object while a tween runs, so its presence means the list
        // is still scrolling and mouse input is ignored.
        if ( iTweenComponent != null )
        {
            return false;
        }

        if( mouseOverlapMenuCursorSelector == null )
        {
            return false;
        }

        int oldListIndex = currentListIndex;

        // mouseDown chooses the click query over the hover query; a negative result means no row.
        int index = mouseDown ?
        mouseOverlapMenuCursorSelector.MouseDownMenuCursorIndex() :
        mouseOverlapMenuCursorSelector.MouseOverlapMenuCursorIndex();
        //　リストの位置番号を足してやる
        //　マウスオーバーのリスト位置を見てやる

        //　マウスオーバーしているなら更新する
        //　前回見ていたカーソルと違うなら
        if ( index >= 0 && mouseOverlapMenuCursorIndex != index )                             
        {
            // i is the page row of the hovered item, and items off the page are ignored. Example:
            // index 5 on row 2, hovering item 7 gives row 4, and UpdateCursor(2) moves the cursor
            // two rows down.
            var i = index - oldListIndex +  currentCursorIndex;
            if( 0 <= i && i < itemNum )
            {
                currentListIndex = index;
                UpdateCursor ( index - oldListIndex );  // カーソル更新
            }
        }       
        // Stored even when negative or off the page, so staying over the same row does not trigger
        // again.
        mouseOverlapMenuCursorIndex = index;

        return oldListIndex != currentListIndex;
    }


    /// <summary>
    /// スクロールバーのクリックをアイテムリストに反映
    /// </summary>
    /// <returns><c>true</c>, if scroll bar click was updated, <c>false</c> otherwise.</returns>
    public bool UpdateScrollBarClick()
    {
        // A negative top index means no click; otherwise the cursor row is kept, the selection
        // becomes the clicked page top plus that row, and CalcScroll clamps the page.
        int topIndex = scrollBar.PointerClickTopIndex ( menuItems.Length , itemNum );
        if ( topIndex < 0 )
        {
            return false;
        }

        int index = topIndex + currentCursorIndex;
        if ( currentListIndex == index )
        {
            return false;
        }

        currentListIndex = index;
        CalcScroll(); // スクロール再計算

        return true;
    }


    /// <summary>
    /// カーソルを元に戻す
    /// </summary>
    private Vector3 ResetCursorPos()
    {
        cursor.localPosition = defaultCursorOffset;

        var v = cursor.localPosition;
        v.y -= currentCursorIndex * interval; 
        SetCursorPos( v );

        return v;
    }


    /// <summary>
    /// zアイテム選択ボタンをマウスでクリックしたかどうか
    /// </summary>
    /// <returns><c>true</c>, if click on select button was moused, <c>false</c> otherwise.</returns>
    public bool MouseClickOnSelectButton()
    {
        // The selector exists only after CreateMenuItemObject has run.
        return mouseOverlapMenuCursorSelector.PointClick( currentListIndex );
    }


    protected void AddMouseOverlapMenuCursorSelector( MouseOverlapMenu cursorSelector , int cursorNo )
    {
        // Lets subclasses register extra hover targets under an index of their own choosing.
        mouseOverlapMenuCursorSelector.Add( cursorSelector , cursorNo );
    }
}

}
