/*
 * Holds an XML tag's name, value attribute and level as strings set by the constructor.
 */
namespace Elnevex.SigNETPro.TechnicalServices.XmlParsing
{
	public class XMLTag
	{
		public string 	name;
		public string	valueAtt;
		public string	level;
		
		public XMLTag(string nameParam, string attributeParam, string levelParam)
		{
			name = nameParam;
			valueAtt = attributeParam;
			level = levelParam;
		}
	}
}
