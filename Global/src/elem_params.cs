using System; 
using UnityEngine; 

/// <summary>
/// Helpers that pull values out of single lines of the exported text. Each one removes the key
/// prefix given in cherche.
/// </summary>
public static class elem_params
{
	
	#region GET STRING
	public static string get_string(string text, string cherche) {
		return text.Replace(cherche, string.Empty).Trim();
	}
	#endregion
	
	#region GET POSITION 2D TO 3D
	public static Vector3 get_position(string text, string cherche) {
		text = text.Replace(cherche, string.Empty);
		text = text.Replace("]", string.Empty);
		text.Trim();
		string n1 = string.Empty, n2 = string.Empty;
		int i = 1;
		while (text.ToCharArray()[i] != ',') {
			n1 += text.ToCharArray()[i];
			i++;
		}
		i++;
		for (; i<text.Length; i++)
			n2 += text.ToCharArray()[i];
		n1.Trim();
		n2.Trim();
		float x = float.Parse(n1, System.Globalization.CultureInfo.InvariantCulture);
		float y = float.Parse(n2, System.Globalization.CultureInfo.InvariantCulture);
		float z = 0;

		return new Vector3(x,y,z);
	}
	#endregion
	
	#region GET BOOLEAN
	/// <summary>
	/// This returns false only when the key is followed directly by 0, so an unexpected value
	/// counts as true.
	/// </summary>
	public static bool get_boolean(string text, string cherche) {
		//text ="int mark_as_debugable=1"";
		if (text.Contains(cherche + "0"))
			return false;
		else
			return true;
	}
	
	/// <summary>
	/// This is the reverse test: it returns false only when the key is followed by 1.
	/// </summary>
	public static bool get_boolean2(string text, string cherche) {
		//text ="int mark_as_debugable=1"";
		if (text.Contains(cherche + "1"))
			return false;
		else
			return true;
	}	
	#endregion
	
	#region GET COLOR
	/// <summary>
	/// The first six hex digits after the prefix are read as BBGGRR. Each channel is divided by
	/// 256, so FF gives about 0.996 and never exactly 1.
	/// </summary>
	public static Color get_color(string text, string cherche) {
		// color color=0x0003000EFF corresspond à BGR color color=0x00BBGGRRFF
		string blue= string.Empty, green= string.Empty, red= string.Empty;
		
		text = text.Replace(cherche, string.Empty).Trim(); // dans text il n'y a plus que le n° de couleur	
		blue += text.ToCharArray() [0];
		blue += text.ToCharArray() [1];
		green += text.ToCharArray() [2];
		green += text.ToCharArray() [3];
		red += text.ToCharArray() [4];
		red += text.ToCharArray() [5];
		
		return new Color(Utils.HexStringToInt(red)/256f, Utils.HexStringToInt(green)/256f, Utils.HexStringToInt(blue)/256f, 1f); // rgb colors 0 > 255 transformés en x/256
	}
	
	/// <summary>
	/// The hex digits start five characters after the first "(" in the line. The line must contain
	/// "(" or the scan runs past its end.
	/// </summary>
	public static Color get_color_flasher(string text) {
		// color color=0x0003000EFF corresspond à GRB color color(1)=0x00BBGGRR
		int iindex=0;
		while (text.ToCharArray()[iindex]!='(' ) {
			iindex++;
		}
		string blue= string.Empty, green= string.Empty, red= string.Empty;
		
		blue += text.ToCharArray()[iindex+5];
		blue += text.ToCharArray()[iindex+6];
		green += text.ToCharArray()[iindex+7];
		green += text.ToCharArray()[iindex+8];
		red += text.ToCharArray()[iindex+9];
		red += text.ToCharArray()[iindex+10];
		
		return new Color(Utils.HexStringToInt(red)/256f, Utils.HexStringToInt(green)/256f, Utils.HexStringToInt(blue)/256f, 1f);
	}

	#endregion
	

	#region GET INT
	/// <summary>
	/// The digits that follow the key are read up to the next space or the end of the line.
	/// Example: " 15 " gives 15.
	/// </summary>
	public static int get_int(string t, string cherche) {
		//text ="int layer=15"; string finalstring =  Convert.ToString(text.ToCharArray()[16]); "15" recupère le numeral 1 et 5 dans un même String
		t = t.Replace(cherche, string.Empty).Trim();
		string v = string.Empty;
		for (int i = 0; i < t.Length && t.ToCharArray()[i] != ' '; i++)
			v += t.ToCharArray()[i];
		return int.Parse(v.Trim());		
	}
	#endregion
	
	#region GET FLOAT
	public static float get_float(string text, string cherche){
		text = text.Replace(cherche, string.Empty).Trim();
		return float.Parse(text.Trim(), System.Globalization.CultureInfo.InvariantCulture);
	}
	#endregion
	
	#region GET INT SHAPE
	/// <summary>
	/// Everything after the key is parsed as the number. Example: "41" gives 41.
	/// </summary>
	public static int get_int_shape(string t, string cherche) {
		//text ="vertex bullet_trigger_mark=41"";
		t = t.Replace(cherche, string.Empty);

		return int.Parse(t.Trim());	
	}
	#endregion
}
