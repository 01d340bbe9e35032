using UnityEngine;

/// <summary>
/// Spins this object around its Z axis while rotateFlag is true.
/// </summary>
public class UIAnimation : MonoBehaviour
{
    public bool rotateFlag = true;
    
    // Update is called once per frame
    void Update()
    {
        // Turns 0.2 degrees per frame, so speed follows frame rate: about 9 degrees per second at
        // the 45 fps set in main.
        if(rotateFlag) transform.Rotate(Vector3.forward * 0.2f);
    }
}
