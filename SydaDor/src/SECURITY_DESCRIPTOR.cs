/*
 * Struct for native interop. Sequential keeps the fields in declaration order, and the IntPtr
 * fields follow the process pointer size.
 */
using System;
using System.Runtime.InteropServices;

namespace SydaDor {
	[StructLayout(LayoutKind.Sequential)]
	internal struct SECURITY_DESCRIPTOR {
		public byte revision;
		public byte size;
		public short control;
		public IntPtr owner;
		public IntPtr group;
		public IntPtr sacl;
		public IntPtr dacl;
	}
}
