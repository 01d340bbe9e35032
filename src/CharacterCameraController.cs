/*
 * Aims the Cinemachine virtual camera on this GameObject at a target by setting both its Follow
 * and LookAt.
 */
using UnityEngine;
using Cinemachine;
using DG.Tweening;
using DG.Tweening.Core;

public class CharacterCameraController : MonoBehaviour
{
    private CinemachineVirtualCamera virtualCamera;

    void Awake()
    {
        virtualCamera = GetComponent<CinemachineVirtualCamera>();
    }

    public void SetTarget(Transform target)
    {
        virtualCamera.Follow = target;
        virtualCamera.LookAt = target;
    }
}
