/*
 * Delegate types for void JNI callbacks that take raw environment, class and reference pointers.
 */
using System;

internal delegate void _JniMarshal_PPLL_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1);
internal delegate void _JniMarshal_PP_V (IntPtr jnienv, IntPtr klass);
