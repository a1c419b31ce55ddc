/*
 * Checks that ICNSLoader.CreateImageFromICNS turns a hand-built icon file into a 16 x 16 bitmap
 * that takes its alpha from the mask element. Each file is written into a fresh temporary folder
 * as the four letters "icns", a big-endian total length, and then elements that each carry a
 * four-letter type, a big-endian length and the data. The tests cover a file with a table of
 * contents, a file without one, a file whose mask comes first, and inputs that should give null: a
 * missing file, a truncated file, and a picture with no mask.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using ALREVIO.MacLibrary.Files;
using Xunit;

namespace ALREVIO.Tests
{
	public class ICNSLoaderTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test and then disposes it, so every test gets its
		/// own folder, and Dispose deletes it again.
		/// </summary>
		readonly string folder = Directory.CreateDirectory (Path.Combine (Path.GetTempPath (), "icns-" + Guid.NewGuid ())).FullName;

		public void Dispose ()
		{
			Directory.Delete (folder, true);
		}

		static byte[] Element (string type, byte[] data)
		{
			// The length counts the 8 header bytes as well, so the 1024-byte picture is written
			// with length 1032.
			return Encoding.ASCII.GetBytes (type).Concat (BigEndian (data.Length + 8)).Concat (data).ToArray ();
		}

		static byte[] BigEndian (int value)
		{
			// Most significant byte first: 1032 becomes 0, 0, 4, 8.
			return new [] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
		}

		/// <summary>
		/// A 16 x 16 raw 32-bit picture, every pixel the bytes 0, 10, 128, 30, and its 8-bit mask,
		/// opaque but for the first pixel.
		/// </summary>
		static List<byte[]> Elements ()
		{
			// 256 pixels at 4 bytes each makes 1024 bytes.
			byte[] picture = Enumerable.Range (0, 256).SelectMany (i => new byte[] { 0, 10, 128, 30 }).ToArray ();
			byte[] mask = Enumerable.Repeat ((byte)255, 256).ToArray ();
			mask [0] = 0;
			return new List<byte[]> { Element ("is32", picture), Element ("s8mk", mask) };
		}

		string WriteIcns (string name, IEnumerable<byte[]> elements)
		{
			byte[] body = elements.SelectMany (e => e).ToArray ();
			string path = Path.Combine (folder, name);
			// The file header gives the whole file size, which is the body plus its own 8 bytes.
			File.WriteAllBytes (path, Encoding.ASCII.GetBytes ("icns").Concat (BigEndian (body.Length + 8)).Concat (body).ToArray ());
			return path;
		}

		static void AssertIcon (Bitmap icon)
		{
			Assert.NotNull (icon);
			Assert.Equal (new Size (16, 16), icon.Size);
			// Pixel (0, 0) is the one the mask made transparent.
			Assert.Equal (0, icon.GetPixel (0, 0).A);
			Assert.Equal (255, icon.GetPixel (5, 5).A);
			// The expected colour reads the last three pixel bytes as red, green and blue and
			// ignores the first; the alpha comes from the mask.
			Assert.Equal (Color.FromArgb (255, 10, 128, 30), icon.GetPixel (5, 5));
		}

		[Fact]
		public void AnIconWithoutTableOfContentsLoadsItsFirstPictureWithItsMask ()
		{
			string path = WriteIcns ("plain.icns", Elements ());
			// Also while another reader holds the file open.
			using (File.Open (path, FileMode.Open, FileAccess.Read, FileShare.Read)) {
				AssertIcon (ICNSLoader.CreateImageFromICNS (path));
			}
			// A mask first is no picture; the next element is.
			AssertIcon (ICNSLoader.CreateImageFromICNS (WriteIcns ("maskfirst.icns", Elements ().AsEnumerable ().Reverse ())));
		}

		[Fact]
		public void AnIconWithTableOfContentsLoadsTheFirstPictureItLists ()
		{
			List<byte[]> elements = Elements ();
			// The table of contents holds each element's 8-byte header, its type and length, in
			// file order, so it lists is32 before s8mk.
			byte[] toc = elements.SelectMany (e => e.Take (8)).ToArray ();
			elements.Insert (0, Element ("TOC ", toc));

			AssertIcon (ICNSLoader.CreateImageFromICNS (WriteIcns ("toc.icns", elements)));
		}

		[Fact]
		public void AMissingOrUnreadableIconGivesNull ()
		{
			Assert.Null (ICNSLoader.CreateImageFromICNS (Path.Combine (folder, "missing.icns")));
			// Three bytes are too few to hold even one element header.
			Assert.Null (ICNSLoader.CreateImageFromICNS (WriteIcns ("short.icns", new [] { new byte[] { 1, 2, 3 } })));
			// A picture without its mask is no candidate.
			Assert.Null (ICNSLoader.CreateImageFromICNS (WriteIcns ("nomask.icns", Elements ().Take (1))));
		}
	}
}
