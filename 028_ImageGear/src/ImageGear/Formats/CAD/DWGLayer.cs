/*
 * The name and off flag of a Teigha layer record are copied once at construction; later setter
 * calls change only these fields.
 */
using Teigha.Core;
namespace ImageGear.Formats.CAD
{
	public class DWGLayer
	{
    	internal DWGLayer(Teigha.TD.OdDbLayerTableRecord layer)
		{
    		this.Name = layer.getName();
    		this.IsOff = layer.isOff();
		}
    	
    	private string m_Name;
    	public string Name
    	{
    		get { return m_Name;	}	
    		set { m_Name = value;	}
    	}
    	
		private bool m_IsOff;    	
    	public bool IsOff
    	{
    		get { return m_IsOff; 	}
    		set { m_IsOff = value;	} 
    	}
    }	
}
