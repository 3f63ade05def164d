/*
 * A mutable record for one hardware entry: identifier, display name, usage date, activation flag
 * and file content kept as Base64 text. Two entries are equal when their Id values match, and the
 * text form shows only the name and the activation flag.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace SupportLib
{
    /// <summary>
    /// The debugger shows Id, Name and IsActivated, so entries can be told apart while stepping
    /// through code.
    /// </summary>
    [DebuggerDisplay("Id = {Id}, Name = {Name}, IsActivated = {IsActivated}")]
    public class HardwareDescription : IEquatable<HardwareDescription>
	{
		private string id;

		private string name;

		private DateTime usageDate;

		private bool isActivated;

		/// <summary>
		/// Kept as Base64 text; nothing in this class decodes or checks it.
		/// </summary>
		private string base64FileContent;

		public string Id
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.id;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.id = value;
			}
		}

		public string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.name;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.name = value;
			}
		}

		public DateTime UsageDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.usageDate;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.usageDate = value;
			}
		}
		public bool IsActivated
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.isActivated;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.isActivated = value;
			}
		}
		public string Base64FileContent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.base64FileContent;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.base64FileContent = value;
			}
		}

		/// <summary>
		/// Only Id is compared, using ordinal string equality, so two entries with the same Id but
		/// different Name or IsActivated count as equal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Equals(HardwareDescription other)
		{
			return Id == other.Id;
		}

		/// <summary>
		/// A null Name becomes empty, so a nameless activated entry gives " True".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return String.Format("{0} {1}", Name ?? "", IsActivated);
		}
	}
}
