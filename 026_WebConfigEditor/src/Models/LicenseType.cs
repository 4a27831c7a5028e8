/*
 * Two license kinds with explicit values 0 and 1.
 */
using System.Xml.Serialization;

namespace WebConfigEditor.Models
{
    public enum LicenseType
    {
        EvaluationOrDevelopment = 0,
        Distribution = 1
    }
}
