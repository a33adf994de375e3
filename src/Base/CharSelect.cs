using UnityEngine;

public class CharSelect : MonoBehaviour
{
	// Update is called once per frame
	void Update ()
    {
        // Any Fire1 press triggers onClick, not only presses on this object.
        if (Input.GetButtonDown("Fire1"))
        {
            onClick();
        }

    }
    public void onClick()
    {
        Debug.Log("click char");
    }
}
