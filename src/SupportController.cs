/*
 * Places a track support; its Moving part is shown only when the support stands above 5 units, and
 * it is pinned to world height -0.7.
 */
using UnityEngine;
using DG.Tweening;

public class SupportController : MonoBehaviour {

    [SerializeField]
    private Transform Moving;

    void Start()
    {
        Place(transform.position);
    }

    public void Place(Vector3 pos)
    {
        transform.position = pos;
        if (Moving != null)
        {
            Moving.gameObject.SetActive(transform.position.y > 5.0f);
            Moving.transform.position = new Vector3(Moving.transform.position.x, -0.7f, Moving.transform.position.z);
        }
    }
}
