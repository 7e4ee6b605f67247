/*
 * Represents one cell of a level grid. Once the world's shared materials are ready, it picks its
 * surface and decal materials, draws ice edges that blend into neighbouring ice cells, and counts
 * down a delay before playing a special explosion effect. Neighbour lookups go through
 * GetCellInDirection, which tries the owning grid first, then a cell linked from another grid,
 * then a remote cell chosen by camera orientation. Materials are assigned once per cell, but the
 * ice decal is recomputed every frame. The component runs in edit mode, but Update only acts while
 * playing.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class CellScript : MonoBehaviour 
{
	
	#region Fields
	
	/// <summary>
	/// When false, Awake forces numberOfColours to 1.
	/// </summary>
	public bool 						multiColoured					= true;
	[Range(1, 6)]
	public int 							numberOfColours					= 6;
	public Color 						surfaceTint						= Color.white;
	public ECellType 					type;
	public ECellBehaviour 				behaviour;
    [Range(0, 6)]
    public int 							numberOfColourSides             = 6;
    [Tooltip("Leave as default unless you're setting colour of special")]
    public ECellPrimaryColour			primaryColour;
	public GameObject 					editorCube;
	public GameObject 					decal;
	public GameObject 					specialExplosion;
	public ScoreTextScript 				score;

	[HideInInspector]
	public long 						moveIndex						= 0;
	[HideInInspector]
	public CubeScript 					cube;
	[HideInInspector]
	public int 							gridX;
	[HideInInspector]
	public int 							gridY;
	[HideInInspector]
	public int 							matchId;
	/// <summary>
	/// Indexed by ESide cast to int; each entry is a cell on another grid that counts as the
	/// neighbour on that side.
	/// </summary>
	[HideInInspector]
	public CellScript[] 				otherGridCell					= new CellScript[4];
	/// <summary>
	/// Indexed by [camera orientation, side] and consulted only when no nearer neighbour is found.
	/// </summary>
	[HideInInspector]
	public CellScript[,] 				remoteCell 						= new CellScript[4, 4];
	[HideInInspector]
	public CellScript[] 				matchingCells 					= new CellScript[4];

	private bool 						hasInstanced					= false;
	private float 						delayToEffect					= 0.0f;
	private Renderer 					surfaceRenderer					= null;
	private Renderer 					editorCubeRenderer				= null;
	private Renderer 					decalRenderer					= null;
	/// <summary>
	/// Set after the first material assignment made with a grid, so that block runs once; a cell
	/// without a grid retries every frame.
	/// </summary>
	private bool 						materialsSet					= false;

	[HideInInspector]
	public GridScript 					grid							{ get; private set; }

	#endregion
	
	#region Methods
	
	void Awake()
	{
		surfaceRenderer = GetComponent<Renderer>();
		decalRenderer = decal.GetComponent<Renderer>();
		if (multiColoured == false)
			numberOfColours = 1;
	}
	
	void Start() 
	{
	}
	
	public void Reset()
	{
		moveIndex = 0;
		delayToEffect = 0.0f;
		this.score.Reset();
	}
	
	void Update()
	{
		if (Application.isPlaying)
		{
			if (WorldScript.instance.cellMaterialsReady)
			{
				EShade shade = GetShade();
				if (materialsSet == false)
				{
					editorCube.SetActive(false);
					
					if (grid != null)
					{
						Vector3 gridUpRounded = MathsExtentionScript.RoundToAxis(grid.gridUp);
						// Grids whose up axis rounds to world up get grass and all others get mud;
						// every material array is indexed by the checkerboard shade.
						if (gridUpRounded.y > 0.99f)
							surfaceRenderer.sharedMaterial = WorldScript.instance.cellGrassSurfaceMaterials[(int)shade];
						else
							surfaceRenderer.sharedMaterial = WorldScript.instance.cellMudSurfaceMaterials[(int)shade];
						
						// Ice hides the surface and shows a shade-matched ice decal; every other
						// behaviour uses the shared decal material.
						if (behaviour == ECellBehaviour.Ice)
						{
							decalRenderer.sharedMaterial = WorldScript.instance.cellIceDecalMaterials[(int)shade];
							surfaceRenderer.enabled = false;
						}
						else
							decalRenderer.sharedMaterial = GameControllerScript.instance.cellDecalMaterial;
						materialsSet = true;
						
						switch(behaviour)
						{
							case ECellBehaviour.YellowPaint:
								decal.SetActive(true);
								// Reading .material gives this renderer its own material instance,
								// so each painted cell gets its own random texture and colour
								// without changing the shared material.
								decalRenderer.material.mainTexture = GameControllerScript.instance.paintTextures[UnityEngine.Random.Range(0, GameControllerScript.instance.paintTextures.Length)];
								decalRenderer.material.SetColor("_Colour", ColourScript.yellow);
								// A queue of -1 makes the material fall back to its shader's
								// render queue.
								decalRenderer.material.renderQueue = -1;
								break;
							case ECellBehaviour.RedPaint:
								decal.SetActive(true);
								decalRenderer.material.mainTexture = GameControllerScript.instance.paintTextures[UnityEngine.Random.Range(0, GameControllerScript.instance.paintTextures.Length)];
								decalRenderer.material.SetColor("_Colour", ColourScript.red);
								decalRenderer.material.renderQueue = -1;
								break;
							case ECellBehaviour.GreenPaint:
								decal.SetActive(true);
								decalRenderer.material.mainTexture = GameControllerScript.instance.paintTextures[UnityEngine.Random.Range(0, GameControllerScript.instance.paintTextures.Length)];
								decalRenderer.material.SetColor("_Colour", ColourScript.green);
								decalRenderer.material.renderQueue = -1;
								break;
							case ECellBehaviour.PinkPaint:
								decal.SetActive(true);
								decalRenderer.material.mainTexture = GameControllerScript.instance.paintTextures[UnityEngine.Random.Range(0, GameControllerScript.instance.paintTextures.Length)];
								decalRenderer.material.SetColor("_Colour", ColourScript.pink);
								decalRenderer.material.renderQueue = -1;
								break;
							case ECellBehaviour.BluePaint:
								decal.SetActive(true);
								decalRenderer.material.mainTexture = GameControllerScript.instance.paintTextures[UnityEngine.Random.Range(0, GameControllerScript.instance.paintTextures.Length)];
								decalRenderer.material.SetColor("_Colour", ColourScript.blue);
								decalRenderer.material.renderQueue = -1;
								break;
							case ECellBehaviour.OrangePaint:
								decal.SetActive(true);
								decalRenderer.material.mainTexture = GameControllerScript.instance.paintTextures[UnityEngine.Random.Range(0, GameControllerScript.instance.paintTextures.Length)];
								decalRenderer.material.SetColor("_Colour", ColourScript.orange);
								decalRenderer.material.renderQueue = -1;
								break;
							case ECellBehaviour.Invalid:
								surfaceRenderer.enabled = false;
								break;
						}
					}
				}
				
				switch(behaviour)
				{
				case ECellBehaviour.Ice:
					{
						decal.SetActive(true);
						
						CellScript rightCell = GetCellInDirection(ESide.Right);
						CellScript leftCell = GetCellInDirection(ESide.Left);
						CellScript frontCell = GetCellInDirection(ESide.Front);
						CellScript backCell = GetCellInDirection(ESide.Back);
						// Each ice neighbour trims 0.13 from the texture on that axis. A right
						// neighbour alone gives scaleX 0.87 and offsetX 0.13; left and right
						// together give 0.74 and 0.26 × 0.5 = 0.13; a left neighbour alone leaves
						// the offset at 0.
						float scaleX = 1.0f; float scaleY  = 1.0f; float offsetX = 0.0f;float offsetY = 0.0f;
						float edgeScaling = 0.13f;
						bool left = false;
						if (leftCell != null && leftCell.behaviour == ECellBehaviour.Ice)
						{
							scaleX -= edgeScaling;
							left = true;
						}
						bool right = false;
						if (rightCell != null && rightCell.behaviour == ECellBehaviour.Ice)
						{
							scaleX -= edgeScaling;
							offsetX += (1.0f - scaleX) * (left? 0.5f : 1.0f);
							right = true;
						}
						bool back = false;
						if (backCell != null && backCell.behaviour == ECellBehaviour.Ice)
						{
							scaleY -= edgeScaling;
							back = true;
						}
						bool front = false;
						if (frontCell != null && frontCell.behaviour == ECellBehaviour.Ice)
						{
							scaleY -= edgeScaling;
							offsetY += (1.0f - scaleY) * (back? 0.5f : 1.0f);
							front = true;
						}
		
						// Fully surrounded ice hides the surface and trims the texture on every side.
						if (left && right && front && back)
						{
							surfaceRenderer.enabled = false;
							decalRenderer.material.SetTextureScale ("_MainTex", new Vector2 (0.74f, 0.74f));
							decalRenderer.material.SetTextureOffset ("_MainTex", new Vector2 (0.13f, 0.13f));
						}
						else
						{
							surfaceRenderer.enabled = true;
							decalRenderer.material.SetTextureScale ("_MainTex", new Vector2 (scaleX, scaleY));
							decalRenderer.material.SetTextureOffset ("_MainTex", new Vector2 (offsetX, offsetY));
						}
					}
					break;
				}
			}
			else
			{
				// Waiting for the right materials to load up
			}

			// The effect fires once, on the frame the countdown crosses zero; a delay of zero or
			// less never starts it.
			if (delayToEffect > 0.0f)
			{
				delayToEffect -= UnityEngine.Time.deltaTime;
				if (delayToEffect <= 0.0f)
				{
					specialExplosion.GetComponent<OneShotEffectScript>().Play();
				}
			}
		}
	}
	
	/// <summary>
	/// Right and Left step gridX, Front and Back step gridY. With sameAxis set, a linked cell
	/// counts only if its grid's up vector nearly matches this grid's (dot &gt; 0.95). The remote
	/// fallback depends on the current camera orientation.
	/// </summary>
	public CellScript GetCellInDirection(ESide side, bool sameAxis = false)
	{
		CellScript result = null;
		
		int searchGridX = gridX;
		int searchGridY = gridY;
		switch (side)
		{
		case ESide.Right:
		{
			searchGridX++;
			break;
		}
		case ESide.Left:
		{
			searchGridX--;
			break;
		}
		case ESide.Front:
		{
			searchGridY++;
			break;
		}
		case ESide.Back:
		{
			searchGridY--;
			break;
		}
		}
		
		// First check neighbouring cells
		if (grid != null)
			result = grid.GetCell(searchGridX, searchGridY);
		
		if (result == null)
		{
			// Element doesn't have a neighbour on that side
			// Check to see if it has a grid neighbour railed in that direction
			if (otherGridCell[(int)side] != null)
			{
				if (sameAxis == false || Vector3.Dot(grid.gridUp, otherGridCell[(int)side].grid.gridUp) > 0.95f)
					result = otherGridCell[(int)side];
			}
			if (result == null)
			{
				// Check to see if there is grid just outside the maximum bounds defined by its neighbours in each rotation on the main axis
				result = remoteCell[(int)CameraScript.instance.orientation, (int)side];
			}
		}
		
		return result;
	}
	
	private EShade GetShade()
	{
		// Builds a checkerboard shade: each coordinate adds 1 when its parity is odd, giving 0, 1
		// or 2. Upward grids use floored world X/Z, shifted by grid height / 1.41 so stacked
		// layers alternate; e.g. coord (3,3) gives 2 at offset 0 but 0 at offset 1.
		int shade = 0;
		int offset = 0;
		
		Vector2 coord = new Vector2(this.transform.localPosition.x, this.transform.localPosition.z);
		if (grid != null)
		{
			Vector3 gridUpRounded = MathsExtentionScript.RoundToAxis(grid.gridUp);
			if (gridUpRounded.y > 0.99f)
			{
				coord = new Vector2(Mathf.Floor(this.transform.position.x), Mathf.Floor(this.transform.position.z));
				offset = Mathf.RoundToInt(grid.transform.position.y / 1.41f);
			}
		}
		if (Mathf.RoundToInt(Mathf.Repeat(coord.x - offset, 2)) == 1)
			++shade;
		if (Mathf.RoundToInt(Mathf.Repeat(coord.y - offset, 2)) == 1)
			++shade;
		
		return (EShade)shade;
	}
	
	public void SetGrid(GridScript newGrid)
	{
		grid = newGrid;
	}
	
	/// <summary>
	/// Update counts this delay down, and IsWaitingToPlaySpecialEffect reports true until it runs
	/// out.
	/// </summary>
	public void PlaySpecialEffect(float delay)
	{
		delayToEffect = delay;
	}
	
	public bool IsWaitingToPlaySpecialEffect()
	{
		return delayToEffect > 0.0f;
	}
	
	public void DisplayScore(int value)
	{
		score.DisplayScore (value);
	}
	
	#endregion
}
