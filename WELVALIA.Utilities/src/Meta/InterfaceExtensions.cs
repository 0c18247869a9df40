/*
 * Checks whether a type implements an interface, matched by the interface's full name.
 */
using System;

namespace WELVALIA.Utilities.Meta {
	public static class InterfaceExtensions {
		public static bool IsImplementationOf(this Type type, Type iface) {
			return type.GetInterface(iface.FullName) != null;
		}
	}
}
