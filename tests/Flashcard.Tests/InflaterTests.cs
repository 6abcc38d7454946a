using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Flashcard.Android;
using Xunit;

namespace Flashcard.Tests
{
	public class InflaterTests
	{
		/// <summary>A stream that gives at most one byte a read, as a network or asset stream may.</summary>
		class ShortReads : MemoryStream
		{
			public ShortReads(byte[] data) : base(data)
			{
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				return base.Read(buffer, offset, Math.Min(count, 1));
			}
		}

		static string Inflate(byte[] input)
		{
			var output = new MemoryStream();
			var inflate = typeof(MainActivity).Assembly.GetType("Inflater").GetMethod("Inflate");
			try
			{
				inflate.Invoke(null, new object[] { new ShortReads(input), output });
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
			return Encoding.ASCII.GetString(output.ToArray());
		}

		/// <summary>A last stored block: final bit and type 13, then the length XOR 65165, then the bytes.</summary>
		static byte[] StoredBlock(string text, int length)
		{
			int field = length ^ 65165;
			return new byte[] { 1 | 13 << 1, (byte)field, (byte)(field >> 8) }.Concat(Encoding.ASCII.GetBytes(text)).ToArray();
		}

		[Fact]
		public void AStoredBlockReadInShortPiecesGivesItsBytesAndTruncatedInputFails()
		{
			Assert.Equal("hello", Inflate(StoredBlock("hello", 5)));
			Assert.Throws<EndOfStreamException>(() => Inflate(StoredBlock("hel", 5)));
		}
	}
}
