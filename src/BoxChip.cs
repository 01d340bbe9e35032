/*
 * A map pickup, either a chip or the level end, that reports to GameController when a collider
 * enters its trigger. An inactive end only reports PickUnActiveEnd. An active pickup of either
 * type runs Pick, then reports PickChip or PickEnd. Pick raises it one unit while it shrinks to
 * nothing over 1 s, then deactivates it.
 */
using DG.Tweening;
using UnityEngine;

public class BoxChip : MonoBehaviour
{
    public enum Type
    {
        Chip,//芯片
        End,//终点
    }
    public Type type;
    public bool isPicked = false;
    private telteNiaAudioController audioController;

    public bool isActive = true;

    // Use this for initialization
    void Start()
    {
        if (WorkspaceManager.Instance != null)
            audioController = WorkspaceManager.Instance.telteNiaAudioController;
    }

    public void SetEndActive(bool active)
    {
        if (type != Type.End)
        {
            return;
        }
        isActive = active;
        Material endMat = GetComponentInChildren<MeshRenderer>().material;
        // Active ends render opaque. Inactive ones switch to fade mode and hide the child mesh
        // when that path exists.
        telteNia.Helper.SetMaterialRenderingMode(GetComponentInChildren<MeshRenderer>().material, active ? telteNia.Helper.RenderingMode.Opaque : telteNia.Helper.RenderingMode.Fade);
        Transform modelTran = transform.Find("魔方/headusOBJexport");
        if (modelTran != null)
        {
           modelTran.GetComponent<MeshRenderer>().enabled = active;
        }
    }

    //芯片被拾取
    public void Pick()
    {
        if (audioController != null)
        {
            audioController.Pick();
        }
        isPicked = true;
        transform.DOLocalMoveY(transform.localPosition.y + 1, 1);
        transform.DOScale(Vector3.zero, 1).OnComplete(() =>
        {
            transform.gameObject.SetActive(false);
        });

    }


    void OnTriggerEnter(Collider other)
    {
        // An inactive chip is ignored without a report.
        if (!isActive)
        {
            if (type == Type.End)
            {
                WorkspaceManager.Instance.GameController.PickUnActiveEnd();
            }
            return;
        }

        // A chip is picked and reported once, though it stays active while it shrinks.
        if (isPicked) return;
        Pick();

        if (type == Type.Chip)
        {
            WorkspaceManager.Instance.GameController.PickChip();
        }
        else if (type == Type.End)
        {
            WorkspaceManager.Instance.GameController.PickEnd();
        }
    }
}
