/*
 * Declares delegate types with the same shapes and in/out variance as the standard converter,
 * action, comparison, function and predicate delegates, in a separate namespace so that code in it
 * can use these names.
 */
using System;

namespace DotNet4Replacement
{
	public delegate TOutput Converter<in TInput, out TOutput>(TInput input);
	public delegate void Action();
	public delegate int Comparison<in T>(T x, T y);
	public delegate TResult Func<out TResult>();
	public delegate TResult Func<in T1, in T2, in T3, out TResult>(T1 arg1, T2 arg2, T3 arg3);
	public delegate bool Predicate<in T>(T obj);
	public delegate void Action<in T>(T obj);
	public delegate void Action<in T1, in T2>(T1 arg1, T2 arg2);
	public delegate void Action<in T1, in T2, in T3>(T1 arg1, T2 arg2, T3 arg3);
	public delegate TResult Func<in T, out TResult>(T arg);
	public delegate TResult Func<in T1, in T2, out TResult>(T1 arg1, T2 arg2);
}
