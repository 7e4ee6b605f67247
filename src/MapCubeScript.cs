/*
 * Colours a level's map cube: three faces are white, and MinusZ, PlusX and PlusY turn cyan for the
 * first, second and third earned star, otherwise black. The level number label is turned each
 * frame so its forward points away from the camera.
 */
using UnityEngine;

public class MapCubeScript:MonoBehaviour
{
	public int levelNumber;
	public GameObject scoreContainer;
	public UnityEngine.UI.Text scoreText;

	void Start ()
	{
		int stars = SaveDataScript.instance.GetStarsForLevel(levelNumber);

		SetSideColour(ECubeSide.PlusZ, EColour.White);
		SetSideColour(ECubeSide.MinusY, EColour.White);
		SetSideColour(ECubeSide.MinusX, EColour.White);
		
		SetSideColour(ECubeSide.MinusZ, (stars > 0)?EColour.Cyan:EColour.Black);
		SetSideColour(ECubeSide.PlusX, (stars > 1)?EColour.Cyan:EColour.Black);
		SetSideColour(ECubeSide.PlusY, (stars > 2)?EColour.Cyan:EColour.Black);
		
		scoreText.text = levelNumber.ToString();
	}
	
	void Update ()
	{
		scoreContainer.transform.rotation = (Quaternion.LookRotation(scoreContainer.transform.position - Camera.main.transform.position , Vector3.up));
	}
	
	public void SetSideColour(ECubeSide side, EColour colour)
	{
		Color col = ColourScript.GetColour(colour);
		
		// The side's enum value indexes the renderer's materials; the texture is removed and
		// _UseTexture set to 0 so only the flat colour shows.
		GetComponent<Renderer>().materials[(int)side].SetColor("_Colour",col);
		GetComponent<Renderer>().materials[(int)side].mainTexture = null;
		GetComponent<Renderer>().materials[(int)side].SetFloat("_UseTexture",0.0f);
	}
}
