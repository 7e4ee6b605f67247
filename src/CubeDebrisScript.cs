/*
 * Pooled debris piece that falls under its own gravity, keeps full size for part of a randomised
 * life, then shrinks to nothing and returns itself to its pool.
 */
using UnityEngine;

public class CubeDebrisScript : MonoBehaviour 
{
	ObjectPoolScript fromPool;
	
	float life;
	public float lifeTime = 1.5f;
	public float lifeTimeVariance = 0.15f;
	public float fadeAfterPercent = 0.5f;
	public float easeOut = 4.0f;
	
	Vector3 initialScale;
	
	GameObject child;
	
	float myLifeTime;
	
	Rigidbody rigidBody;
	
	public Vector3 gravity;
	
	void Awake()
	{
		child = transform.GetChild(0).gameObject;
		initialScale = child.transform.localScale;
		
		rigidBody = GetComponent<Rigidbody>();
	}
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	/// <summary>
	/// Must be called when taken from the pool. With lifeTime 1.5 and variance 0.15 the life falls
	/// between 1.35 and 1.65 seconds.
	/// </summary>
	public void Reset()
	{
		life = 0;
		child.transform.localScale = initialScale;
		
		myLifeTime = lifeTime + Random.Range (-lifeTimeVariance, lifeTimeVariance);
	}
	
	void FixedUpdate()
	{
		// Gravity is an acceleration, so it ignores the rigidbody's mass.
		rigidBody.AddForce( gravity, ForceMode.Acceleration );
	}
	
	// Update is called once per frame
	void Update () 
	{
		life += Time.deltaTime;
		life = Mathf.Clamp( life, 0, myLifeTime );
		if ( life >= myLifeTime )
		{
			// The pool must have been set through SetPool before the life runs out.
			fromPool.ReleaseObject( gameObject );
			life = 0;
		}
		
		if ( life > myLifeTime * fadeAfterPercent )
		{
			// Shrinks along a power curve. With life 1.5 and fade 0.5, at 1.125 s the progress is
			// 0.375/0.75 = 0.5, and 0.5^4 = 0.0625, so the piece is still 93.75% of full size.
			child.transform.localScale = Vector3.Lerp( initialScale, Vector3.zero, Mathf.Pow( (life - myLifeTime * fadeAfterPercent) / ( myLifeTime * (1 - fadeAfterPercent) ), easeOut ) );
		}
		else
		{
			child.transform.localScale = initialScale;
		}
	}
	
	public void SetSideColour( ECubeSide side, EColour colour )
	{
		Color c = ColourScript.GetColour(  colour );
		// The side enum value indexes the renderer's materials; the texture is dropped so only the
		// flat colour shows.
		child.GetComponent<Renderer>().materials[ (int) side ].SetColor( "_Colour", c );
		child.GetComponent<Renderer>().materials[ (int) side ].mainTexture = null;
		child.GetComponent<Renderer>().materials[ (int) side ].SetFloat( "_UseTexture", 0.0f );
	}
	
	public void SetPool( ObjectPoolScript pool )
	{
		fromPool = pool;
	}
}
