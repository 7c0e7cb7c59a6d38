/*
 * Declares opaque value types that match native C++ types, each with static helpers that forward
 * raw pointers to Module1 functions.
 */
namespace std;

using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

/// <summary>
/// This struct has no fields, so the sequential layout with Size 28 makes each instance an opaque
/// 28-byte block that only native code reads.
/// </summary>
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
[MiscellaneousBits(64)]
[DebugInfoInPDB]
internal struct NativeText
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeText* target, NativeText* source)
	{
		// Both pointers are passed on unchanged, with the target first.
		Module1.lc(target, source);
	}

	[SpecialName]
	public unsafe static void ReleaseText(NativeText* target)
	{
		Module1.ld(target);
	}
}

[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct NativeCounter
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeCounter* target, NativeCounter* source)
	{
		Module1.lg(target, source);
	}
}

[NativeCppClass]
[MiscellaneousBits(64)]
[DebugInfoInPDB]
internal struct NativeHandleBlock
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeHandleBlock* target, NativeHandleBlock* source)
	{
		Module1.lh(target, source);
	}
}
