using UnityEngine;

/// <summary>
/// 可破坏的商品
/// </summary>
///

public class DestructibleGoods : MonoBehaviour, IDestructibleObjects
{
    //此物体的状态
    public GoodsState goodsState;


    //此物体的耐久值
    [SerializeField]
    private int _hp;
    public int hp
    {
        get
        {
            return _hp;
        }
        set
        {
            _hp = value;
        }
    }

    //此物体的最大耐久值
    private int maxHp;


    //正在使用的模型
    private GameObject nowFBX;
    

    //残破状态下的预设体
    public GameObject damagedPre;

    //商品被破坏时产生的效果
    public GameObject beenDamagedEffect;


    // Start is called before the first frame update
    void Start()
    {
        nowFBX = gameObject;
        // maxHp is read before the halving, so Bad goods start at half their serialized hp.
        maxHp = hp;
        if (goodsState == GoodsState.Bad)
        {
            hp /= 2;
            BecomeDamaged();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // With maxHp 10, goods become damaged at hp 5. At 0 or below they are destroyed instead,
        // even when already Bad.
        if (goodsState != GoodsState.Bad && hp > 0 && hp <= maxHp / 2)
        {
            BecomeDamaged();

        }
        else if (hp <= 0)
        {
            BecomeDestroy();
        }
    }

    //商品被破坏时还在此游戏中
    private void BecomeDamaged()
    {
        goodsState = GoodsState.Bad;
        if (damagedPre)
        {
            // The goods object itself stays: it carries this script and the foods inside.
            if (nowFBX != gameObject)
                Destroy(nowFBX);
            nowFBX=Instantiate(damagedPre, transform.position, transform.rotation);
            nowFBX.transform.parent = transform;
        }
    }


    //商品彻底地被破坏
    private void BecomeDestroy()
    {
        // Children are detached first, so the foods stay while nowFBX and the goods are destroyed.
        transform.DetachChildren();
        Destroy(nowFBX);
        Destroy(gameObject);
    }

    public void BeAttack(int attackVal)
    {
        hp-= attackVal;
    }
}
