using System;
using System.Runtime.InteropServices;

namespace Quaravel.Tools
{
    /// <summary>
    /// Native packages held by the server library
    /// </summary>
	public class NPackage
	{
        [DllImport("libsvserver")]
        public static extern void package_encrypt(UInt64 package, UInt64 crypt);

        [DllImport("libsvserver")]
        public static extern void package_decrypt(UInt64 package, UInt64 crypt);
	}
}
