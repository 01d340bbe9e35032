/*
 * Singleton holding the selected chapter and level as strings, both "1" by default.
 */
using UnityEngine;

public class GameData : SingletonBase<GameData>
{
    [HideInInspector]
    public string chapter = "1";
    [HideInInspector]
    public string level = "1";
    void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

    public void Test()
    {
        print("get gameData");
    }
   
}
