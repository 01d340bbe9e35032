/*
 * Shows in a UI Text how many blocks the player has placed, counted across start_btn's target
 * panels. Setting maxBlock stores the value and refreshes that count on screen.
 */
using BlockInterpreter;
using UnityEngine;
using UnityEngine.UI;

public class BlockUsed : MonoBehaviour
{
    public start_btn startBtn;
    public int usedBlock;

    [SerializeField]
    private Text blockUsedText;
    private int blockUsedCount;

    // Max block used to solve a problem
    private string _maxBlock="0";

    public string maxBlock{
        get{
            return _maxBlock;
        }
        set{
            _maxBlock=value;
            updateDisplay();
        }
    }

    void Awake()
    {
    
        blockUsedText = blockUsedText ?? transform.GetComponentInChildren<Text>();
    }

    /// <summary>
    /// Reads the count fresh from startBtn on each call, and does nothing if no Text was found.
    /// </summary>
    public void  updateDisplay(){
        if (blockUsedText) {
                blockUsedCount=startBtn.blocksAmount();
                blockUsedText.text=blockUsedCount.ToString();
            }
    }
    
}
