/*
 * Three data provider kinds with explicit values 0 through 2.
 */
using System.Xml.Serialization;

namespace WebConfigEditor.Models
{
    public enum DataProviderType
    {
        File = 0,
        Sql = 1,
        Custom = 2
    }
}
