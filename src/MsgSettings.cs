/*
 * Downloads a remote XML message table and keeps the id and txt attributes of the first msgs
 * element's children in two parallel lists, skipping comment nodes. GetInstance creates the
 * component lazily, and LoadXml starts the coroutine. That coroutine retries a second after a
 * download error and sets IsLoaded once parsing ends. GetMsgById then returns a message's text by
 * its id.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Xml;
using System.Collections.Generic;
public class MsgSettings : MonoBehaviour {

    private static MsgSettings m_instance;

    private bool m_isLoaded;

    /// <summary>
    /// Parallel lists: the id at index i names the text at index i of m_msgs.
    /// </summary>
    private List<string> m_msgIds = new List<string>();
    private List<string> m_msgs = new List<string>();

    public static MsgSettings GetInstance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = new GameObject("MsgSettings");
                m_instance = go.AddComponent<MsgSettings>();
            }
            return m_instance;
        }
    }

    public void LoadXml()
    {
        StartCoroutine("XmlLoad");
    }

    IEnumerator XmlLoad()
    {
        WWW xmlFile = new WWW(Global.msgSettingsUrl + "?v=" + Global.xmlVersion);
        yield return xmlFile;

        // A failed download is tried again a second later; the game waits for IsLoaded.
        if (!string.IsNullOrEmpty(xmlFile.error))
        {
            xmlFile.Dispose();
            yield return new WaitForSeconds(1f);
            StartCoroutine("XmlLoad");
            yield break;
        }

        XmlDocument xml = new XmlDocument();
        xml.XmlResolver = null;
        xml.LoadXml(xmlFile.text);
        xmlFile.Dispose();

        XmlNode root = xml.DocumentElement;
        //Add Messages
        XmlNodeList nodes = root.SelectNodes("descendant::msgs");
        nodes = nodes[0].ChildNodes;
        for (int i = 0; i < nodes.Count; i++)
        {
            // Comment nodes have no attributes, so they must be skipped before Attributes is read.
            if (nodes[i].NodeType != XmlNodeType.Comment)
            {
                m_msgIds.Add(nodes[i].Attributes["id"].Value);
                m_msgs.Add(nodes[i].Attributes["txt"].Value);
            }
        }
        StopCoroutine("XmlLoad");
        m_isLoaded = true;
    }

    public string GetMsgById(string id)
    {
        // Each %l% marker becomes a newline and the result is written back into the list, so later
        // calls find nothing left to replace. An unknown id makes IndexOf return -1, and the list
        // indexer then throws.
        m_msgs[m_msgIds.IndexOf(id)] = m_msgs[m_msgIds.IndexOf(id)].Replace("%l%", "\n");
        return m_msgs[m_msgIds.IndexOf(id)];
    }

    public bool IsLoaded
    {
        get
        {
            return m_isLoaded;
        }
    }
}
