/*
 * Sets up a sprite-based UI element, placed under the GameHandler object, and can add a child
 * TextMesh that draws on the sprite's sorting layer and order. SetUI creates that TextMesh, so
 * UpdateTxt and GetTxtValue depend on it having run with non-empty text. The size properties read
 * the first child's render bounds. GetTxtValue turns shown text, such as money amounts with K, M,
 * B or T suffixes, back into whole numbers.
 */
using UnityEngine;

// This class is used to initialize UI elements in the game

public class UIElement : MonoBehaviour
{
	/// <summary>
	/// Set only when SetUI gets non-empty text; otherwise it stays null and UpdateTxt does nothing.
	/// </summary>
	private TextMesh m_textMesh;

    void Awake ()
    {
		// Needs a scene object named GameHandler to exist when this component wakes.
		gameObject.transform.parent = GameObject.Find("GameHandler").transform;
	}

    /// <summary>
    /// Assigns the sprite, then builds the text child only for non-empty txt; any alignment value
    /// other than "center" anchors the text at the upper left.
    /// </summary>
    public void SetUI(Sprite spr, string txt = "", Vector3 txtPos = new Vector3(), Font fnt = null, Material fntMat = null, Color clr = new Color(), int fontSize = 20, string alignment = "center", int charSize = 10)
	{
        gameObject.GetComponent<SpriteRenderer>().sprite = spr;
       
        if (txt != string.Empty)
		{
            GameObject newTxtField = new GameObject();
            newTxtField.name = "Text";
			newTxtField.transform.parent = gameObject.transform;
			newTxtField.layer = 9;
			m_textMesh = newTxtField.AddComponent<TextMesh>();
			m_textMesh.characterSize = charSize;
            if(alignment == "center")
            {
                m_textMesh.anchor = TextAnchor.MiddleCenter;
                m_textMesh.alignment = TextAlignment.Center;
            }
            else
            {
                m_textMesh.anchor = TextAnchor.UpperLeft;
                m_textMesh.alignment = TextAlignment.Left;
            }
			m_textMesh.tabSize = 0;
            m_textMesh.fontSize = fontSize;
			// Copying the sprite's sorting layer and order makes the text sort together with its
			// sprite.
			newTxtField.GetComponent<MeshRenderer>().sortingLayerName = gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
			newTxtField.GetComponent<MeshRenderer>().sortingOrder = gameObject.GetComponent<SpriteRenderer>().sortingOrder;
			m_textMesh.font = fnt;
			newTxtField.GetComponent<MeshRenderer>().material = fntMat;
			m_textMesh.text = txt;
			m_textMesh.color = clr;
            // Local position, so txtPos is an offset from this element.
            newTxtField.transform.localPosition = txtPos;
			newTxtField.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			newTxtField.GetComponent<MeshRenderer>().receiveShadows = false;
			newTxtField.GetComponent<MeshRenderer>().useLightProbes = false;
			newTxtField.GetComponent<MeshRenderer>().reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
		}
	}

	public void UpdateTxt(string txt)
	{
		if(m_textMesh != null)
		{
			m_textMesh.text = 	txt;
		}
	}

	public float TextFieldWidth
	{
		get
		{
			// Assumes the text field is the first child, as SetUI creates it; the width comes from
			// its world-space render bounds.
			MeshRenderer meshRenderer = gameObject.transform.GetChild(0).GetComponent<MeshRenderer>();
			return meshRenderer.bounds.size.x;
		}
	}

	public float TextFieldHeight
	{
		get
		{
			// The reported height is the rendered height plus five units.
			MeshRenderer meshRenderer = gameObject.transform.GetChild(0).GetComponent<MeshRenderer>();
			return meshRenderer.bounds.size.y+5;
		}
	}

	/// <summary>
	/// Parses the displayed text back into a whole number: an optional leading "$" is stripped, a
	/// trailing K, M, B or T scales by a thousand, million, billion or trillion, and decimal
	/// results are floored.
	/// </summary>
	public long GetTxtValue()
	{
		string txt = m_textMesh.text;
		if(txt.Contains("Pot Value"))
		{
			// Drops the first ten characters, which are the "Pot Value" label and the character
			// after it, leaving only the amount.
			txt = txt.Substring(10, txt.Length-10);
		}
		
		// Suffixes are found with Contains, and "$" forms are checked before bare ones; e.g.
		// "$2.5M" is trimmed of "$" and "M" to "2.5", giving 2500000.
		if(txt.Contains("$") && txt.Contains("K"))
		{
			string temp = txt.Substring(1, txt.Length-2);
			float tempVal = float.Parse(temp);
			// The K branches multiply in float rather than decimal and convert through the
			// product's string form.
			return long.Parse((tempVal*1000f).ToString());
		}
		else if(txt.Contains("$") && txt.Contains("M"))
		{
			string temp = txt.Substring(1, txt.Length-2);
			decimal tempVal = decimal.Parse(temp);
			tempVal *= 1000000;
			tempVal = decimal.Floor(tempVal);
			return long.Parse(tempVal.ToString());
		}
		else if(txt.Contains("$") && txt.Contains("B"))
		{
			string temp = txt.Substring(1, txt.Length-2);
			decimal tempVal = decimal.Parse(temp);
			tempVal *= 1000000000;
			tempVal = decimal.Floor(tempVal);
			return long.Parse(tempVal.ToString());
		}
		else if(txt.Contains("$") && txt.Contains("T"))
		{
			string temp = txt.Substring(1, txt.Length-2);
			decimal tempVal = decimal.Parse(temp);
			tempVal *= 1000000000000;
			tempVal = decimal.Floor(tempVal);
			return long.Parse(tempVal.ToString());
		}
		else if(txt.Contains("$"))
		{
			// Only the leading "$" is trimmed here, since there is no suffix.
			string temp = txt.Substring(1, txt.Length-1);
			decimal tempVal = decimal.Parse(temp);
			tempVal = decimal.Floor(tempVal);
			return long.Parse(tempVal.ToString());
		}
		else if(txt.Contains("K"))
		{
			string temp = txt.Substring(0, txt.Length-1);
			float tempVal = float.Parse(temp);
			return long.Parse((tempVal*1000f).ToString());
		}
		else if(txt.Contains("M"))
		{
			string temp = txt.Substring(0, txt.Length-1);
			decimal tempVal = decimal.Parse(temp);
			tempVal *= 1000000;
			tempVal = decimal.Floor(tempVal);
			return long.Parse(tempVal.ToString());
		}
		else if(txt.Contains("B"))
		{
			string temp = txt.Substring(0, txt.Length-1);
			decimal tempVal = decimal.Parse(temp);
			tempVal *= 1000000000;
			tempVal = decimal.Floor(tempVal);
			return long.Parse(tempVal.ToString());
		}
		else if(txt.Contains("T"))
		{
			string temp = txt.Substring(0, txt.Length-1);
			decimal tempVal = decimal.Parse(temp);
			tempVal *= 1000000000000;
			tempVal = decimal.Floor(tempVal);
			return long.Parse(tempVal.ToString());
		}
		// A plain number with no "$" or suffix is floored, e.g. "42.9" gives 42.
		decimal finalTempVal = decimal.Parse(txt);
		finalTempVal = decimal.Floor(finalTempVal);
		return long.Parse(finalTempVal.ToString());
	}
}
