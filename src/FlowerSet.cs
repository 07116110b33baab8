/*
 * Holds one bouquet as three ObjectSequences; each index property reads or sets the shown child,
 * and setting it also activates that part. The set methods give those setters a method form,
 * because C# cannot convert a property into the PropSetter delegate that FlowerGame stores.
 */
using UnityEngine;
using EduUtils.Visual;

public class FlowerSet : MonoBehaviour
{
    public ObjectSequence flowers;
    public ObjectSequence bow;
    public ObjectSequence paper;

    public int flowerIndex { get { return (int)flowers.CurrentChildIndex; } set 
        { 
            flowers.setCurrentChildIndex(value);
            flowers.gameObject.SetActive(true);
        }
    }

    public int bowIndex { get { return (int)bow.CurrentChildIndex; } set 
        { 
            bow.setCurrentChildIndex(value);
            bow.gameObject.SetActive(true);
        }
    }

    public int paperIndex { get { return (int)paper.CurrentChildIndex; } set 
        { 
            paper.setCurrentChildIndex(value);
            paper.gameObject.SetActive(true);
        }
    }

    public void setFlowerIndex(int value)
    {
        flowerIndex = value;
    }

    public void setBowIndex(int value)
    {
        bowIndex = value;
    }

    public void setPaperIndex(int value)
    {
        paperIndex = value;
    }
}
