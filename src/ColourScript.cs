/*
 * Fixed palette for the EColour values, each built from 0 to 255 channel bytes divided by 255. For
 * example 0xFF/255 gives 1.0 and 0x00/255 gives 0.0.
 */
using UnityEngine;

public class ColourScript
{
	public static Color red = new Color( 0xDC/255.0f, 0x28/255.0f, 0x0A/255.0f );
	public static Color green = new Color( 0x00/255.0f, 0xB6/255.0f, 0x00/255.0f );
	public static Color pink = new Color( 0x78/255.0f, 0x25/255.0f, 0xB4/255.0f );
	public static Color blue = new Color( 0x00/255.0f, 0x79/255.0f, 0xC2/255.0f );
	public static Color yellow = new Color( 0xFA/255.0f, 0xFA/255.0f, 0x00/255.0f );
	public static Color orange = new Color( 0xFF/255.0f, 0xA3/255.0f, 0x00/255.0f );
	public static Color black = new Color( 0x40/255.0f, 0x40/255.0f, 0x40/255.0f );
	public static Color white = new Color( 0xFF/255.0f, 0xFF/255.0f, 0xFF/255.0f );
	
	public static Color GetColour( EColour colour )
	{
		switch ( colour )
		{
			case EColour.Red 	: 	return red;
			case EColour.Green 	: 	return green;
			case EColour.Pink 	: 	return pink;
			case EColour.Blue 	: 	return blue;
			case EColour.Yellow : 	return yellow;
			case EColour.Orange : 	return orange;
			case EColour.Black 	: 	return black;
			case EColour.White 	: 	return white;
		}
		
		// Any EColour not listed above falls back to red.
		return red;
	}
}
