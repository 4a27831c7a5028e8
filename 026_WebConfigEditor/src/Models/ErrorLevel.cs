/*
 * Six ordered levels, Off at 0 through Verbose at 5.
 */
using System.Xml.Serialization;

namespace WebConfigEditor.Models
{
    public enum ErrorLevel
    {
        Off = 0,
        Critical = 1,
        Error = 2,
        Warning = 3,
        Information = 4,
        Verbose = 5
    }
}
