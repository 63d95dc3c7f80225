/*
 * Animates the material's progress value on this object from a start value to 1 over a given time,
 * one coroutine step per frame.
 */
using System.Collections;
using DG.Tweening;
using PelmeLix;
using TMPro;
using UnityEngine;

public class GARNOVO101011_BurningPaper : MonoBehaviour
{
    private MeshRenderer mr_paper;
    public string str_progress = "_Progress";
    public string str_burnSize = "_BurnSize";
    
    // Start is called before the first frame update
    void Start()
    {
        mr_paper = GetComponent<MeshRenderer>();
    }
    
    /// <summary>
    /// Complete the current paper burning.
    /// </summary>
    public void CompleteBurning(float _startBurnProgress,float _timeToBurn)
    {
        StartCoroutine(BurnPaper(_startBurnProgress,_timeToBurn));
    }

    IEnumerator BurnPaper(float _startBurnProgress,float _timeToBurn)
    {
        float _t = 0;
        while (_t < 1)
        {
            // Mathf.Lerp clamps _t, so the last frame sets progress to exactly 1. A burn time of 0
            // pushes _t to infinity, so the loop ends after one frame.
            _t += Time.deltaTime / _timeToBurn;
            mr_paper.material.SetFloat(str_progress,Mathf.Lerp(_startBurnProgress,1,_t));
            yield return true;
        }
    }
}
