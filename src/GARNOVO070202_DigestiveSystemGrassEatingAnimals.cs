/*
 * Adds one tab for the ruminant digestive system and shows the first tip one second after start.
 */
using UnityEngine;

public class GARNOVO070202_DigestiveSystemGrassEatingAnimals : MonoBehaviour {

    private string str_digestiveSystemOfRuminant = "digestiveSystemOfRuminant";
	
	private void Start () {
        CreateUI();
        Invoke("ShowTip", 1f);
	}

    private void ShowTip () {
        PelmeLix.UIManager.ShowTip(1);
    }

	private void CreateUI () {
        PelmeLix.UIManager.AddTab(str_digestiveSystemOfRuminant);
    }
}
