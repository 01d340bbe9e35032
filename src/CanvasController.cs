/*
 * Waits 0.05 seconds, then activates each object in m_objs in array order, one per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CanvasController : MonoBehaviour
{
    public GameObject[] m_objs;


    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.05f);
        for (int i = 0; i < m_objs.Length; i++)
        {
            m_objs[i].SetActive(true);
            yield return null;
        }
    }
}
