/*
 * Empty component whose Start and Update hooks contain no code.
 */
using UnityEngine;

public class DragManager : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
