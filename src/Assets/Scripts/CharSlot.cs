/*
 * Has no behaviour of its own, because Start and Update are empty.
 */
using UnityEngine;
using UnityEngine.UI;
using Hashtable = System.Collections.Hashtable;


public class CharSlot : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }

}
