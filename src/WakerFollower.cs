/*
 * Each frame picks which of several transforms the WakeMaker on this object trails. The first
 * transform is the default, replaced by any further left when keepLeft is set or further right
 * when keepRight is set. With an empty array the maker keeps its previous target.
 */
using UnityEngine;

[RequireComponent(typeof(WakeMaker))]
public class WakerFollower : MonoBehaviour
{
    public bool keepLeft;
    public bool keepRight;

    public Transform[] transforms;

    private WakeMaker maker;

    // Use this for initialization
    void Start()
    {
        maker = GetComponent<WakeMaker>();
    }

    // Update is called once per frame
    public void Update()
    {
        Transform target = null;

        foreach (var item in transforms)
        {
            if(target == null)
            {
                target = item;
            }
            else
            {
                if(keepLeft)
                {
                    if(item.position.x < target.position.x)
                    {
                        target = item;
                    }
                }
                if(keepRight)
                {
                    if (item.position.x > target.position.x)
                    {
                        target = item;
                    }
                }
            }

            maker.target = target;
        }
    }
}
