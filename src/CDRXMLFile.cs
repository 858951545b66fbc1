using System;
using System.Xml;

namespace CDRSettings
{
	/// <summary>
	/// Writes settings into the CDRSettings document that frmMain loads and saves.
	/// </summary>
	public class CDRXMLFile
	{
		#region Private Data Members
		private XmlDocument m_xmlDocSettings;
		#endregion

		#region Constructors and Destructors
		public CDRXMLFile(ref XmlDocument xmlDocSettings)
		{
			m_xmlDocSettings = xmlDocSettings;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Sets the type and value of a setting in the category whose name is the full backslash
		/// path. A missing category is appended under the root and a missing setting under the
		/// category, as New Key does. The setting element is returned.
		/// </summary>
		public XmlNode SetSetting(string strCategory, string strName, string strType, string strValue)
		{
			XmlElement nodeCategory = null;
			foreach(XmlElement cat in m_xmlDocSettings.GetElementsByTagName("category"))
			{
				if(cat.GetAttribute("name") == strCategory)
				{
					nodeCategory = cat;
					break;
				}
			}
			if(nodeCategory == null)
			{
				nodeCategory = m_xmlDocSettings.CreateElement("category", string.Empty);
				nodeCategory.SetAttribute("name", strCategory);
				m_xmlDocSettings.DocumentElement.AppendChild(nodeCategory);
			}

			XmlElement nodeSetting = null;
			foreach(XmlNode node in nodeCategory.ChildNodes)
			{
				XmlElement setting = node as XmlElement;
				if(setting != null && setting.Name == "setting" && setting.GetAttribute("name") == strName)
				{
					nodeSetting = setting;
					break;
				}
			}
			if(nodeSetting == null)
			{
				nodeSetting = m_xmlDocSettings.CreateElement("setting", string.Empty);
				nodeSetting.SetAttribute("name", strName);
				nodeCategory.AppendChild(nodeSetting);
			}

			nodeSetting.SetAttribute("type", strType);
			nodeSetting.SetAttribute("value", strValue);
			return nodeSetting;
		}
		#endregion
	}
}
