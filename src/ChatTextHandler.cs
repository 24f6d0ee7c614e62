/*
 * Builds one chat line from two copies of a text prefab: the sender name, green for own messages
 * and red otherwise, and the message in white. The message is shifted right by 10 units per name
 * character. UpdatePos moves both up by the message's newline count, and TextHeight gives the
 * height that line takes. Init must run first, because every other member reads the text objects
 * it creates.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatTextHandler : MonoBehaviour
{
	GameObject m_chatName=null;
	GameObject m_chatMsg=null;
	[SerializeField] GameObject m_uiTextPrefab=null;

	public void Init(string name, string msg, bool isMe)
	{
		m_chatName = Instantiate(m_uiTextPrefab, new Vector3(0,0,0), Quaternion.identity);
		m_chatName.transform.SetParent(gameObject.transform);
		m_chatName.transform.localPosition = new Vector3(0,0,0);
		m_chatName.GetComponent<Text>().text = name;
		m_chatName.GetComponent<Text>().color = isMe?new Color(0,1,0,1):new Color(1,0,0,1); 

		m_chatMsg = Instantiate(m_uiTextPrefab, new Vector3(0,0,0), Quaternion.identity);
		m_chatMsg.transform.SetParent(gameObject.transform);
		m_chatMsg.transform.localPosition = new Vector3(m_chatName.GetComponent<Text>().text.Length * 10, 0,0);
		m_chatMsg.GetComponent<Text>().text = msg;
		m_chatMsg.GetComponent<Text>().color = new Color(1,1,1,1); 
	}

	public void UpdatePos()
	{
		// For example, a message with two newlines puts both texts at y = 3 * 10.9777 = 32.93.
		m_chatName.transform.localPosition = new Vector3(0, (TotalLines+1)*10.9777f, 0);
		m_chatMsg.transform.localPosition = new Vector3(m_chatName.GetComponent<Text>().text.Length * 10, (TotalLines+1)*10.9777f, 0);
	}

	public float TextHeight
	{
		get
		{
			// For example, "a\nb" splits into 2 parts, giving 1 line and a height of 1*22+5 = 27;
			// a message with no newline also gives 27.
			int totalLines = m_chatMsg.GetComponent<Text>().text.Split(char.Parse("\n")).Length - 1;
			return totalLines>0?totalLines*22+5:27;
		}
	}
	
	public int TotalLines
	{
		get
		{ 
			int totalLines = m_chatMsg.GetComponent<Text>().text.Split(char.Parse("\n")).Length - 1;
			return totalLines>0?totalLines:0; 
		}
	}
}
