using UnityEngine;
using UnityEngine.UI;
using Hashtable = System.Collections.Hashtable;

using PacketDefine;

public class CharSlot : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }

}
