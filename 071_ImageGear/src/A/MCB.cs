/*
 * Declares part of the partial class MCB with one private static flag that defaults to false.
 */
using System.Resources;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;

namespace A
{
    internal partial class MCB
    {
        private static bool flag;

        /// <summary>
        /// Even when empty, this explicit static constructor makes MCB initialize exactly at its
        /// first use.
        /// </summary>
        static MCB()
        {
        }
    }
}
