/*
 * Computes a packed integer of remaining days and period days from an encrypted state file, and
 * rewrites that file with a freshly randomized layout. StartMonitor starts a background thread
 * that finds a static four-slot object array in this assembly and waits until slot 3 is filled. A
 * worker thread then passes slots 1 to 3 to BuildLicenseCode and stores the result in slot 0.
 * BuildLicenseCode reads the file with a registry-derived key or a fallback key, checks the clock
 * against stored dates and profile file timestamps, then writes the updated blocks back. Framework
 * access runs through reflection, using the member and type names held in the string fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using Microsoft.Win32;

internal static class ReflectionBridge
{
	/// <summary>
	/// Divisor that turns periodTicks into the day count packed into the high half of the result.
	/// </summary>
	private static long ticksPerDay = 864000000000L;
	/// <summary>
	/// Used when the state file supplied no period; divided by ticksPerDay it gives 30.
	/// </summary>
	private static long defaultPeriodTicks = 25920000000000L;
	/// <summary>
	/// Ticks at the end of the last BuildLicenseCode call; zero before the first call. A new call
	/// within 1000 ticks of it treats the clock as unreliable.
	/// </summary>
	private static long lastCheckTicks;
	
	/// <summary>
	/// Written by the worker thread in MonitorSharedState; volatile so other threads see the latest
	/// write.
	/// </summary>
	private static volatile int resultHash;

	/// <summary>
	/// Set by MonitorSharedState and read again inside its worker thread.
	/// </summary>
	private static FieldInfo sharedStateField;

	/// <summary>
	/// Static initializers run in declaration order, so these three UTF-8 names must come before
	/// any DecodeWithKey field, because DecodeWithKey calls GetPublicKey, which reads these three.
	/// </summary>
	private static string assemblyPropertyName = Encoding.UTF8.GetString(new byte[] { 65, 115, 115, 101, 109, 98, 108, 121 });
	private static string getNameMethodName = Encoding.UTF8.GetString(new byte[] { 71, 101, 116, 78, 97, 109, 101 });
	private static string getPublicKeyMethodName = Encoding.UTF8.GetString(new byte[] { 71, 101, 116, 80, 117, 98, 108, 105, 99, 75, 101, 121 });
	/// <summary>
	/// Each DecodeWithKey name is the byte array XORed with this assembly's public key, so changing
	/// the signing key changes every decoded name.
	/// </summary>
	private static string getTypeMethodName = DecodeWithKey(new byte[] { 71, 65, 116, 84, 125, 240, 101 });
	private static string timeSpanTypeName = DecodeWithKey(new byte[] { 83, 93, 115, 116, 97, 237, 46, 84, 253, 109, 101, 83, 118, 99, 110 });
	private static string daysPropertyName = DecodeWithKey(new byte[] { 68, 69, 121, 115 });
	private static string dateTimeTypeName = DecodeWithKey(new byte[] { 83, 93, 115, 116, 97, 237, 46, 68, 245, 116, 101, 84, 111, 111, 101 });
	private static string minValueFieldName = DecodeWithKey(new byte[] { 77, 77, 110, 86, 101, 236, 117, 101 });
	private static string nowPropertyName = DecodeWithKey(new byte[] { 78, 75, 119 });
	private static string yearPropertyName = DecodeWithKey(new byte[] { 89, 65, 97, 114 });
	private static string monthPropertyName = DecodeWithKey(new byte[] { 77, 75, 110, 116, 108 });
	private static string dayPropertyName = DecodeWithKey(new byte[] { 68, 69, 121 });
	private static string hourPropertyName = DecodeWithKey(new byte[] { 72, 75, 117, 114 });
	private static string minutePropertyName = DecodeWithKey(new byte[] { 77, 77, 110, 117, 112, 229 });
	private static string ticksPropertyName = DecodeWithKey(new byte[] { 84, 77, 99, 107, 119 });
	private static string compareMethodName = DecodeWithKey(new byte[] { 67, 75, 109, 112, 101, 242, 101 });
	private static string fileStreamTypeName = DecodeWithKey(new byte[] { 83, 93, 115, 116, 97, 237, 46, 73, 219, 46, 70, 105, 106, 103, 83, 116, 114, 65, 97, 109 });
	private static string writeMethodName = DecodeWithKey(new byte[] { 87, 86, 105, 116, 97 });
	private static string readMethodName = DecodeWithKey(new byte[] { 82, 65, 97, 100 });
	private static string seekMethodName = DecodeWithKey(new byte[] { 83, 65, 101, 107 });
	private static string closeMethodName = DecodeWithKey(new byte[] { 67, 72, 111, 115, 97 });
	private static string lengthPropertyName = DecodeWithKey(new byte[] { 76, 65, 110, 103, 112, 232 });
	private static string existsMethodName = DecodeWithKey(new byte[] { 69, 92, 105, 115, 112, 243 });
	private static string fileTypeName = DecodeWithKey(new byte[] { 83, 93, 115, 116, 97, 237, 46, 73, 219, 46, 70, 105, 106, 103 });
	private static string getAttributesMethodName = DecodeWithKey(new byte[] { 71, 65, 116, 65, 112, 244, 114, 105, 246, 117, 116, 101, 117 });
	private static string setAttributesMethodName = DecodeWithKey(new byte[] { 83, 65, 116, 65, 112, 244, 114, 105, 246, 117, 116, 101, 117 });
	private static string getLastWriteTimeMethodName = DecodeWithKey(new byte[] { 71, 65, 116, 76, 101, 243, 116, 87, 230, 105, 116, 101, 82, 107, 109, 101 });
	private static string getLastAccessTimeMethodName = DecodeWithKey(new byte[] { 71, 65, 116, 76, 101, 243, 116, 65, 247, 99, 101, 115, 117, 86, 105, 109, 101 });
	private static string getCreationTimeMethodName = DecodeWithKey(new byte[] { 71, 65, 116, 67, 118, 229, 97, 116, 253, 111, 110, 84, 111, 111, 101 });
	private static string pathTypeName = DecodeWithKey(new byte[] { 83, 93, 115, 116, 97, 237, 46, 73, 219, 46, 80, 97, 114, 106 });
	private static string directoryTypeName = DecodeWithKey(new byte[] { 83, 93, 115, 116, 97, 237, 46, 73, 219, 46, 68, 105, 116, 103, 99, 116, 111, 86, 121 });
	private static string combineMethodName = DecodeWithKey(new byte[] { 67, 75, 109, 98, 109, 238, 101 });
	private static string getParentMethodName = DecodeWithKey(new byte[] { 71, 65, 116, 80, 101, 242, 101, 110, 224 });
	private static string fullNamePropertyName = DecodeWithKey(new byte[] { 70, 81, 108, 108, 74, 225, 109, 101 });
	private static string firstIgnoredExceptionTypeName = DecodeWithKey(new byte[] { 83, 93, 115, 116, 97, 237, 46, 73, 219, 46, 73, 79, 67, 122, 99, 101, 112, 80, 105, 111, 60 });
	private static string secondIgnoredExceptionTypeName = DecodeWithKey(new byte[] { 83, 93, 115, 116, 97, 237, 46, 83, 241, 99, 117, 114, 111, 118, 121, 46, 83, 65, 99, 117, 32, 58, 53, 72, 69, 124, 99, 101, 113, 116, 104, 111, 151 });
	/// <summary>
	/// Looked up by TryGetStateFilePath under profile folders; only the timestamps of the found
	/// file are used.
	/// </summary>
	private static string stateFileName = Encoding.UTF8.GetString(new byte[] { 110, 116, 117, 115, 101, 114, 46, 100, 97, 116 });

	internal static int BuildLicenseCode(Guid productId, Guid licenseId, string filePath)
	{
		// These defaults stay in place when the file is missing or unreadable, so later
		// comparisons never see null.
		object firstDate = GetMinDate();
		object expirationDate = GetMinDate();
		object lastRunDate = GetMinDate();
		long periodTicks = 0L;
		long remainingDays = 0L;
		bool mustRewrite = false;

		List<KeyValuePair<int, byte[]>> blocks = null;

		object now = GetNow();
		object lastProfileTime = GetLastProfileTime();
		// Both times lose seconds, so comparisons below work at minute granularity.
		now = TruncateToMinute(now);
		lastProfileTime = TruncateToMinute(lastProfileTime);

		byte[] machineKey = GetMachineKey();

		try
		{
			object input = null;
			// With no file, input stays null, nothing is read and mustRewrite stays false, so the
			// file is not created.
			if (FileExists(filePath))
			{
				input = OpenStateFileForReading(filePath);
			}
			try
			{
				// Shorter files are ignored; TryReadStateFile also needs headerOffset + 76 bytes.
				if (input != null && GetStreamLength(input) >= 48L)
				{
					// The second attempt works because TryReadStateFile seeks to absolute
					// positions itself and leaves the ref values untouched when it returns false
					// early.
					if (TryReadStateFile(input, machineKey, ref firstDate, ref expirationDate, ref lastRunDate, ref periodTicks, productId, licenseId, out blocks) ||
						TryReadStateFile(input, GetFallbackKey(), ref firstDate, ref expirationDate, ref lastRunDate, ref periodTicks, productId, licenseId, out blocks))
					{
						// The clock counts as unreliable if this call follows the previous one by
						// under 1000 ticks, or if a 25 ms sleep advances it by under 100000 ticks.
						bool clockUnreliable = lastCheckTicks != 0 && GetTicks(GetNow()) - lastCheckTicks < 1000L;
						if (!clockUnreliable)
						{
							long startTicks = GetTicks(GetNow());
							Thread.Sleep(25);
							clockUnreliable = GetTicks(GetNow()) - startTicks < 100000L;
						}
						// Days are counted only when the last run is before expiration, now is not
						// before the profile time, and the profile time lies between the last run
						// and expiration. GetLastProfileTime never returns a time earlier than
						// now, so after truncation now >= profile time holds only when both fall
						// in the same minute.
						if (!clockUnreliable && CompareDates(lastRunDate, expirationDate) < 0 && CompareDates(now, lastProfileTime) >= 0 && CompareDates(lastProfileTime, lastRunDate) >= 0 && CompareDates(lastProfileTime, expirationDate) < 0)
						{
							// The span runs from the profile time to expiration plus a fixed tick
							// offset; GetDays turns it into whole days.
							remainingDays = GetDays(GetTicks(expirationDate) - GetTicks(lastProfileTime) + 863400000000L);
							mustRewrite = true;
						}
						else
						{
							// The file is still rewritten, with remainingDays left at 0, when the
							// current time lies before the stored last run date.
							mustRewrite = CompareDates(now, lastProfileTime) >= 0 && CompareDates(now, lastRunDate) < 0;
						}
					}
				}
			}
			finally 
			{
				// Closing here releases the handle before the write below reopens the same path.
				CloseStream(input);
			}
		}
		catch (Exception readError)
		{
			// ArgumentException and its subclasses are swallowed, but the two named types match
			// only exactly, so their subclasses are rethrown. The reflection helpers unwrap
			// TargetInvocationException so this test sees the real type.
			if ((!(readError is ArgumentException)) && (!(readError.GetType() == GetFirstIgnoredExceptionType())) && (!(readError.GetType() == GetSecondIgnoredExceptionType())))
			{
				throw;
			}
		}

		try
		{
			if (mustRewrite)
			{
				// Buffer length is 728 to 953 bytes, so every offset fits in the 16-bit fields
				// written below.
				byte[] buffer = CreateRandomBuffer();
				int length, position, headerOffset, blockSize, lengthMask, sizeMask, checksum;

				length = buffer.Length;
				headerOffset = length >> 2;
				// headerOffset falls in [length/4, length/2); for length 800 it is 200 plus
				// TickCount % 200, which gives 200 to 399.
				headerOffset = headerOffset + Math.Abs(Environment.TickCount) % headerOffset;

				blockSize = 68;

				// The masks come from the last four random bytes. TryReadStateFile reads those
				// bytes back first to unmask the header offset and the block size.
				lengthMask = buffer[length - 1] << 8 | buffer[length - 2];
				sizeMask = buffer[length - 3] << 8 | buffer[length - 4];

				// The stored last run date becomes the later of the profile time and the previous
				// last run, so it does not move backward.
				long latestTicks = GetTicks(lastProfileTime);
				if (GetTicks(lastRunDate) > latestTicks)
				{
					latestTicks = GetTicks(lastRunDate);
				}

				// Bytes 0 to 1 hold the masked headerOffset; at 2 + headerOffset sits the masked
				// block size, and the 68-byte main block follows.
				WriteInt16(buffer, 0, headerOffset ^ lengthMask);
				WriteInt16(buffer, 2 + headerOffset, blockSize ^ sizeMask);
				position = 2 + headerOffset + 2;

				KeyValuePair<int, byte[]> entry = blocks[0];
				byte[] mainBlock = entry.Value;
				WriteInt64(mainBlock, 56, latestTicks);
				// Adding headerOffset ties the checksum to the block's position; the reader adds
				// the headerOffset it decoded, so a block copied to another offset fails the
				// check.
				checksum = ComputeChecksum(mainBlock, 0, blockSize - 4) + headerOffset;
				WriteInt32(mainBlock, blockSize - 4, checksum);
				CopyBytes(buffer, position, mainBlock, blockSize);

				// Reserved ranges are the leading offset field, the trailing eight bytes holding
				// the masks, and the main block with its size field and following link field.
				List<KeyValuePair<int, int>> usedRanges = new List<KeyValuePair<int, int>>();
				usedRanges.Add(new KeyValuePair<int, int>(0, 2));
				usedRanges.Add(new KeyValuePair<int, int>(length - 8, 8));
				usedRanges.Add(new KeyValuePair<int, int>(position - 2, 2 + blockSize + 2));
				position = position + blockSize;

				Random random = new Random(Environment.TickCount);
				// Each extra block gets a random offset; the two bytes after the previous block
				// hold that offset, forming the chain TryReadStateFile follows.
				for (int index = 1; index < blocks.Count; index++)
				{
					entry = blocks[index];
					int chunkSize = entry.Key;
					entry = blocks[index];
					byte[] chunk = entry.Value;

					int chunkOffset;
					while (true)
					{
						bool isFree;
						// Offsets are drawn from [4, length - 8) and redrawn until neither the
						// start nor the end of the new chunk falls inside a reserved range.
						chunkOffset = random.Next(4, length - 8);

						isFree = true;
						for (int rangeIndex = 0; rangeIndex < usedRanges.Count; rangeIndex++)
						{
							KeyValuePair<int, int> range = usedRanges[rangeIndex];
							int rangeStart = range.Key;

							range = usedRanges[rangeIndex];
							int rangeLength = range.Value;

							if ((chunkOffset >= rangeStart && chunkOffset < rangeStart + rangeLength) || ((chunkOffset + 2 + chunkSize + 2 >= rangeStart) && (chunkOffset + 2 + chunkSize + 2 < rangeStart + rangeLength)))
							{
								isFree = false;
								break;
							}
						}
						if (isFree)
						{
							break;
						}
					}

					// The reservation starts two bytes before chunkOffset and also covers the link
					// field that follows the chunk.
					usedRanges.Add(new KeyValuePair<int, int>(chunkOffset - 2, 2 + chunkSize + 2));
					WriteInt16(buffer, position, chunkOffset);
					position = chunkOffset;
					WriteInt16(buffer, position, chunkSize);
					position += 2;
					CopyBytes(buffer, position, chunk, chunkSize);
					position += chunkSize;
				}
				// -1 is written as two 0xFF bytes, so it reads back as 65535. That is above
				// streamLength - 8 for any buffer length here, so the reader's chain loop stops.
				WriteInt16(buffer, position, -1);

				// Both XORs are keyed by absolute position (keyOffset 0), matching the reader,
				// which XORs each piece with its file offset; the order of the two keys does not
				// matter.
				XorWithKey(buffer, 0, length, 0, machineKey);
				XorWithKey(buffer, 0, length, 0, GetPublicKey());

				try
				{
					// Up to three write attempts, 200 ms apart; read-only is cleared before each
					// one.
					for (int attempt = 0; attempt < 3; attempt++)
					{
						try
						{
							ClearReadOnly(filePath);

							object output = CreateStateFileForWriting(filePath);
							WriteStream(output, buffer, 0, length);
							CloseStream(output);
							break;
						}
						catch
						{
							if (attempt == 2)
							{
								// Thrown on the third failure and swallowed by the empty catch
								// below, so a failed write does not change the return value.
								throw new Devart.Shell.OperationAbortedException();
							}
							Thread.Sleep(200);
						}
					}
				}
				catch
				{
				}
			}
		}
		catch (Exception writeError)
		{
			if ((!(writeError is ArgumentException)) && (!(writeError.GetType() == GetFirstIgnoredExceptionType())) && (!(writeError.GetType() == GetSecondIgnoredExceptionType())))
			{
				throw;
			}
			// Only errors of the tolerated types reach here, and they cancel any days counted
			// above.
			remainingDays = 0;
		}

		if (periodTicks == 0)
		{
			periodTicks = defaultPeriodTicks;
		}

		// Records this call's end time for the repeat-call test on the next call.
		lastCheckTicks = GetTicks(GetNow());

		// Bits 0 to 8 hold remainingDays and bits 16 to 24 hold period days, each masked to 511.
		// With 12 days left and the default period, the result is 12 | (30 << 16) = 1966092.
		return (int)((remainingDays & 0x1ff) | (((periodTicks / ticksPerDay) & 0x1ff) << 16));
	}

	/// <summary>
	/// Builds a four-byte array from value and hashes it with HashBytes; the result ends up in
	/// resultHash.
	/// </summary>
	private static int HashInt32(int value)
	{
		byte[] bytes = new byte[] { (byte)(value), 0, 0, 0 };
		bytes[0] = (byte)(value >> 8);
		bytes[0] = (byte)((value >> 16) & 0xff);
		bytes[0] = (byte)((value >> 24) & 0xff);
		return HashBytes(bytes, 0, 4);
	}

	/// <summary>
	/// Reads count / 4 native-order 32-bit words through a pointer, mixing each as hash * 33 plus
	/// hash &gt;&gt; 27, then XORing the word. Leftover bytes form one final word, and the result
	/// is multiplied by a constant. There is no bounds check, so offset + count must lie within
	/// data.
	/// </summary>
	private static unsafe int HashBytes(byte[] data, int offset, int count)
	{
		fixed (byte* start = data)
		{
			int hash = 352654597;
			int* current = (int*)(start + offset);

			for (int remaining = count >> 2; remaining > 0; --remaining)
			{
				hash = ((hash << 5) + hash + (hash >> 27)) ^ (*(current++));
			}

			int tail = count & 3;
			if (tail != 0)
			{
				int tailValue = 0;
				byte* tailBytes = (byte*)(current);

				if (tail == 3)
				{
					tailValue = *(tailBytes) | *(tailBytes + 1) << 8 | *(tailBytes + 1) << 16;
				}
				else if (tail == 2)
				{
					tailValue = *(tailBytes) | *(tailBytes + 1) << 8;
				}
				else if (tail == 1)
				{
					tailValue = *(tailBytes) | *(tailBytes + 1) << 8;
				}

				hash = ((hash << 5) + hash + (hash >> 27)) ^ (tailValue);
			}

			return hash * 1566083941;
		}
	}

	/// <summary>
	/// Returns at once after starting the thread; its parameters are not used.
	/// </summary>
	private static Guid StartMonitor(sbyte unused1, ushort unused2, uint unused3)
	{
		// A background thread does not keep the process alive if the state array never fills.
		new Thread(MonitorSharedState) { IsBackground = true }.Start();

		return Guid.Empty;
	}

	/// <summary>
	/// Returns quietly if no marked state array exists in the assembly.
	/// </summary>
	private static void MonitorSharedState()
	{
		sharedStateField = FindSharedStateField();
		if (sharedStateField == null)
		{
			return;
		}

		Guid productId = Guid.Empty;
		Guid licenseId = Guid.Empty;
		string filePath = null;

		// Polls every 10 ms until slot 3 is non-null; slots 1 and 2 must then hold Guid values and
		// slot 3 a string, or the casts throw.
		while (true)
		{
			object[] state = sharedStateField.GetValue(null) as object[];
			if (state[3] != null)
			{
				productId = (Guid)state[1];
				licenseId = (Guid)state[2];
				filePath = (string)state[3];
				break;
			}
			Thread.Sleep(10);
		}

		// This worker is a foreground thread by default, so the process waits for BuildLicenseCode
		// to finish and store its code.
		Thread worker = new Thread(delegate ()
		{
			// The array is read again just before writing, so the code lands in whatever array the
			// field holds at that moment.
			object[] currentState = sharedStateField.GetValue(null) as object[];
			int code = BuildLicenseCode(productId, licenseId, filePath);
			resultHash = HashInt32(code);
			currentState[0] = code;
			sharedStateField.SetValue(null, currentState);
		});
		worker.Start();
	}

	/// <summary>
	/// Scans every type in this assembly for non-public static fields. A type qualifies only if it
	/// has a uint field equal to the marker value and an object[] field currently holding exactly
	/// four elements. The first qualifying type in GetTypes order wins; within it, the last
	/// matching array field is returned.
	/// </summary>
	private static FieldInfo FindSharedStateField()
	{
		Assembly assembly = typeof(ReflectionBridge).Assembly;
		foreach (Type type in assembly.GetTypes())
		{
			FieldInfo markerField = null;
			FieldInfo stateField = null;

			foreach (MemberInfo member in type.FindMembers(MemberTypes.Field, BindingFlags.NonPublic | BindingFlags.Static, null, null))
			{
				FieldInfo field = (FieldInfo)member;

				if (field.FieldType == typeof(uint) && (uint)field.GetValue(null) == 4058174404u)
				{
					markerField = field;
				}
				if (field.FieldType == typeof(object[]))
				{
					object[] values = field.GetValue(null) as object[];
					if (values is object[] && values.Length == 4)
					{
						stateField = field;
					}
				}
			}
			if (stateField != null && markerField != null)
			{
				return stateField;
			}
		}
		return null;
	}

	/// <summary>
	/// Parses the layout BuildLicenseCode writes: masks in the last four bytes, the masked
	/// headerOffset at 0, the masked size at 2 + headerOffset, then the main block and a chain of
	/// chunks. It returns false before touching the ref values if the size is not 68, either Guid
	/// differs or the checksum fails. After that it returns true however many chunks the chain
	/// yields.
	/// </summary>
	private static bool TryReadStateFile(object stream, byte[] key, ref object firstDate, ref object expirationDate, ref object lastRunDate, ref long periodTicks, Guid productId, Guid licenseId, out List<KeyValuePair<int, byte[]>> blocks) 
	{
		blocks = null;

		byte[] block;
		byte[] publicKey = GetPublicKey();
		block = new byte[68];

		int offset;
		int mainSize;
		int streamLength = (int)GetStreamLength(stream);
		offset = streamLength - 4;
		SeekStream(stream, offset, 0);
		ReadStream(stream, block, 0, 4);
		// Every XOR passes the absolute file offset of the bytes, so the key bytes line up with
		// those used when the whole buffer was written.
		XorWithKey(block, 0, 4, offset, key);
		XorWithKey(block, 0, 4, offset, publicKey);

		int chunkSize, nextOffset;
		int headerOffset;
		int offsetMask = (ushort)ReadInt16(block, 2);
		int sizeMask = (ushort)ReadInt16(block, 0);

		SeekStream(stream, 0L, 0);
		ReadStream(stream, block, 0, 2);
		XorWithKey(block, 0, 2, 0, key);
		XorWithKey(block, 0, 2, 0, publicKey);
		headerOffset = (ushort)ReadInt16(block, 0) ^ offsetMask;
		// For an 800-byte file, headerOffset 300 passes, since 300 + 68 + 8 = 376 ≤ 800.
		if (headerOffset + 68 + 8 > streamLength)
		{
			return false;
		}

		offset = 2 + headerOffset;
		SeekStream(stream, offset, 0);
		ReadStream(stream, block, 0, 2);
		XorWithKey(block, 0, 2, offset, key);
		XorWithKey(block, 0, 2, offset, publicKey);
		mainSize = (ushort)ReadInt16(block, 0) ^ sizeMask;
		if (mainSize != 68)
		{
			return false;
		}
		offset = 2 + headerOffset + 2;
		SeekStream(stream, offset, 0);
		ReadStream(stream, block, 0, mainSize);
		XorWithKey(block, 0, mainSize, offset, key);
		XorWithKey(block, 0, mainSize, offset, publicKey);

		if (ReadGuid(block, 0) != productId)
		{
			return false;
		}
		if (ReadGuid(block, 16) != licenseId)
		{
			return false;
		}

		int storedChecksum = ReadInt32(block, mainSize - 4);
		int expectedChecksum = ComputeChecksum(block, 0, mainSize - 4) + headerOffset;
		if ((storedChecksum ^ expectedChecksum) != 0)
		{
			return false;
		}

		// Main block layout: product Guid at 0, license Guid at 16, first date at 32, period ticks
		// at 40, expiration at 48, last run at 56, checksum in the last four bytes.
		firstDate = CreateDate(ReadInt64(block, 32));
		periodTicks = ReadInt64(block, 40);
		expirationDate = CreateDate(ReadInt64(block, 48));
		lastRunDate = CreateDate(ReadInt64(block, 56));

		blocks = new List<KeyValuePair<int, byte[]>>();
		// The decoded main block is kept so BuildLicenseCode can update its last run field and
		// write it back.
		blocks.Add(new KeyValuePair<int, byte[]>(mainSize, block));

		byte[] lengthBuffer = new byte[16];
		offset = offset + mainSize;
		while (true)
		{
			// After each block the stream is already positioned at its link field, so no seek is
			// needed before reading the next offset.
			ReadStream(stream, lengthBuffer, 0, 2);
			XorWithKey(lengthBuffer, 0, 2, offset, key);
			XorWithKey(lengthBuffer, 0, 2, offset, publicKey);
			nextOffset = (ushort)ReadInt16(lengthBuffer, 0);
			// A link outside [4, streamLength - 8) ends the chain; the written terminator -1 reads
			// as 65535 and always stops it here.
			if (nextOffset < 4 || nextOffset >= streamLength - 8)
			{
				break;
			}
			offset = nextOffset;

			SeekStream(stream, nextOffset, 0);
			ReadStream(stream, lengthBuffer, 0, 2);
			XorWithKey(lengthBuffer, 0, 2, offset, key);
			XorWithKey(lengthBuffer, 0, 2, offset, publicKey);
			chunkSize = (ushort)ReadInt16(lengthBuffer, 0);
			// The chunk must fit well before the end; at offset 700 in an 800-byte file it must be
			// under 94 bytes.
			if (chunkSize >= streamLength - nextOffset - 6)
			{
				break;
			}
			offset = offset + 2;

			block = new byte[chunkSize];
			ReadStream(stream, block, 0, chunkSize);
			XorWithKey(block, 0, chunkSize, offset, key);
			XorWithKey(block, 0, chunkSize, offset, publicKey);
			blocks.Add(new KeyValuePair<int, byte[]>(chunkSize, block));

			offset = offset + chunkSize;
		}
		return true;
	}

	/// <summary>
	/// Looks for stateFileName in the parents of the roaming and local application data folders and
	/// in their parents, stopping at the first hit. It takes the latest of the found file's write,
	/// access and creation times. The result is never earlier than now: now is returned unless a
	/// file time is later.
	/// </summary>
	private static object GetLastProfileTime()
	{
		string directory = GetParentDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
		string stateFilePath;
		bool found = TryGetStateFilePath(directory, out stateFilePath);
		if (!found)
		{
			directory = GetParentDirectory(directory);
			found = TryGetStateFilePath(directory, out stateFilePath);
		}
		if (!found)
		{
			directory = GetParentDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
			found = TryGetStateFilePath(directory, out stateFilePath);
		}
		if (!found)
		{
			directory = GetParentDirectory(directory);
			found = TryGetStateFilePath(directory, out stateFilePath);
		}

		object now = GetNow();
		object latest = now;
		if (found)
		{
			latest = GetLastWriteTime(stateFilePath);
			object candidate = GetLastAccessTime(stateFilePath);
			if (CompareDates(candidate, latest) > 0)
			{
				latest = candidate;
			}
			candidate = GetCreationTime(stateFilePath);
			if (CompareDates(candidate, latest) > 0)
			{
				latest = candidate;
			}
		}
		if (CompareDates(now, latest) >= 0)
		{
			return now;
		}
		return latest;
	}

	/// <summary>
	/// The path is returned even when FileExists is false, but callers only use it after a true
	/// result.
	/// </summary>
	private static bool TryGetStateFilePath(string directory, out string stateFilePath)
	{
		stateFilePath = CombinePath(directory, stateFileName);
		return FileExists(stateFilePath);
	}

	private static short ReadInt16(byte[] data, int offset)
	{
		// Little-endian: data[offset] is the low byte.
		return (short)(data[offset + 1] << 8 | data[offset]);
	}

	private static int ReadInt32(byte[] data, int offset)
	{
		// Going through ushort stops sign extension: bytes FF FF 00 00 give 65535, not -1.
		uint low = (ushort)ReadInt16(data, offset);
		return (ushort)ReadInt16(data, offset + 2) << 16 | (int)low;
	}

	private static long ReadInt64(byte[] data, int offset)
	{
		// The uint cast keeps the low half from sign-extending into the high 32 bits.
		ulong low = (uint)ReadInt32(data, offset);
		return (long)((uint)ReadInt32(data, offset + 4)) << 32 | (long)low;
	}

	private static Guid ReadGuid(byte[] data, int offset)
	{
		byte[] bytes = new byte[16];
		for (int index = 0; index < 16; index++)
		{
			bytes[index] = data[offset + index];
		}

		// The 16 bytes go straight to the Guid(byte[]) constructor, so the stored order must match
		// that constructor's byte order.
		return new Guid(bytes);
	}

	/// <summary>
	/// Only the low 16 bits are written; -1 becomes FF FF.
	/// </summary>
	private static void WriteInt16(byte[] data, int offset, int value)
	{
		data[offset] = (byte)(value & 255);
		data[offset + 1] = (byte)((value >> 8) & 255);
	}

	private static void WriteInt32(byte[] data, int offset, int value)
	{
		data[offset] = (byte)(value & 255);
		data[offset + 1] = (byte)((value >> 8) & 255);
		data[offset + 2] = (byte)((value >> 16) & 255);
		data[offset + 3] = (byte)((value >> 24) & 255);
	}

	private static void WriteInt64(byte[] data, int offset, long value)
	{
		data[offset] = (byte)(value & 255);
		data[offset + 1] = (byte)((value >> 8) & 255);
		data[offset + 2] = (byte)((value >> 16) & 255);
		data[offset + 3] = (byte)((value >> 24) & 255);
		data[offset + 4] = (byte)((value >> 32) & 255);
		data[offset + 5] = (byte)((value >> 40) & 255);
		data[offset + 6] = (byte)((value >> 48) & 255);
		data[offset + 7] = (byte)((value >> 56) & 255);
	}

	private static void CopyBytes(byte[] target, int offset, byte[] source, int count)
	{
		for (int index = 0; index < count; index++)
		{
			target[offset + index] = source[index];
		}
	}

	/// <summary>
	/// C# precedence makes each step (checksum * b + 53667) ^ (checksum + index * b) in unchecked
	/// uint arithmetic, so both the value and the position of each byte affect the result.
	/// </summary>
	private static int ComputeChecksum(byte[] data, int offset, int count)
	{
		uint checksum = 136068375;
		for (int index = 0; index < count; index++)
		{
			checksum = checksum * data[offset + index] + 53667 ^ checksum + (uint)(index * data[offset + index]);
		}
		return (int)checksum;
	}

	/// <summary>
	/// The key index is (keyOffset + index) % key.Length, so a byte at a given file position always
	/// meets the same key byte however the data is split into reads. Applying the same call twice
	/// restores the data, and an empty key makes % throw DivideByZeroException.
	/// </summary>
	private static void XorWithKey(byte[] data, int offset, int count, int keyOffset, byte[] key)
	{
		for (int index = 0; index < count; index++)
		{
			data[offset + index] = (byte)(data[offset + index] ^ key[(keyOffset + index) % key.Length]);
		}
	}

	/// <summary>
	/// Returns 728 to 953 random bytes, the upper bound of Next being exclusive; += on the fresh
	/// zeroed array acts as plain assignment.
	/// </summary>
	private static byte[] CreateRandomBuffer()
	{
		byte[] buffer;
		Thread.Sleep(1);
		Random random = new Random(Environment.TickCount);

		int length = random.Next(728, 954);
		buffer = new byte[length];
		for (int index = 0; index < length; index++)
		{
			buffer[index] += (byte)random.Next();
		}

		return buffer;
	}

	/// <summary>
	/// Copies public key bytes 45 to 87, so the public key must be at least 88 bytes long or this
	/// throws IndexOutOfRangeException.
	/// </summary>
	private static byte[] GetFallbackKey()
	{
		byte[] publicKey = GetPublicKey();
		byte[] key = new byte[43];
		for (int index = 0; index < key.Length; index++)
		{
			key[index] = publicKey[45 + index];
		}
		return key;
	}

	/// <summary>
	/// XORs data with the public key read backward from its last byte; data longer than the key
	/// throws.
	/// </summary>
	private static string DecodeReversed(byte[] data)
	{
		byte[] publicKey = GetPublicKey();
		byte[] decoded = new byte[data.Length];
		for (int index = 0; index < decoded.Length; index++)
		{
			decoded[index] = (byte)(data[index] ^ publicKey[publicKey.Length - 1 - index]);
		}
		return Encoding.Default.GetString(decoded);
	}

	/// <summary>
	/// XORs data with the public key from its first byte, wrapping around when data is longer.
	/// </summary>
	private static string DecodeWithKey(byte[] data)
	{
		byte[] publicKey = GetPublicKey();
		byte[] decoded = new byte[data.Length];
		for (int index = 0; index < decoded.Length; index++)
		{
			decoded[index] = (byte)(data[index] ^ publicKey[index % publicKey.Length]);
		}
		return Encoding.Default.GetString(decoded);
	}

	private static byte[] GetMachineKey()
	{
		RegistryKey registryKey;
		string machineText;

		byte[] keyPath = new byte[]{ 239, 175, 145, 58, 242, 138, 172, 13, 49, 70, 123, 172, 135, 184, 99, 63, 169, 247, 192, 208, 197, 236, 10, 102, 41, 255, 30, 180, 252, 145, 252, 180, 218, 31, 116, 171, 199, 28, 251, 215, 174 };
		byte[] fallbackKeyPath = new byte[]{ 239, 175, 145, 58, 242, 138, 172, 13, 49, 70, 123, 172, 135, 184, 99, 63, 169, 247, 192, 208, 197, 236, 10, 102, 41, 255, 98, 185, 221, 191, 205, 164, 198, 25, 71, 160, 193, 57, 247, 202, 179, 3, 125, 187 };
		byte[] keyPath64 = new byte[]{ 239, 175, 145, 58, 242, 138, 172, 13, 49, 92, 125, 184, 195, 227, 35, 98, 129, 236, 248, 226, 240, 207, 7, 106, 44, 227, 49, 152, 239, 151, 210, 134, 221, 5, 70, 161, 194, 28, 206, 251, 181, 24, 96, 176, 253, 124, 224, 1, 114, 77, 248, 175, 105 };
		byte[] fallbackKeyPath64 = new byte[]{ 239, 175, 145, 58, 242, 138, 172, 13, 49, 92, 125, 184, 195, 227, 35, 98, 129, 236, 248, 226, 240, 207, 7, 106, 44, 227, 49, 152, 239, 151, 210, 134, 221, 5, 70, 161, 194, 28, 178, 246, 148, 54, 81, 160, 225, 122, 211, 10, 116, 104, 244, 178, 116, 5, 2, 247 };
		byte[] valueName = new byte[]{ 236, 146, 184, 10, 208, 168, 138, 1, 9 };
		byte[] firstPartName = new byte[]{ 255, 149, 165, 28, 192, 165, 138, 10, 24, 98, 126, 171, 187, 162, 125, 50, 170, 241 };
		byte[] secondPartName = new byte[]{ 245, 142, 164, 26, 196, 167, 146, 12, 12, 127, 119 };
		byte[] thirdPartName = new byte[]{ 238, 133, 176, 7, 214, 191, 155, 58, 8, 111, 93, 184, 155, 178, 98 };

		// A 64-bit process tries the 64-prefixed paths first, then all processes try the other
		// two; the first key with a string value wins.
		List<byte[]> keyPaths = new List<byte[]>();
		if (IntPtr.Size == 8)
		{
			keyPaths.Add(keyPath64);
			keyPaths.Add(fallbackKeyPath64);
		}
		keyPaths.Add(keyPath);
		keyPaths.Add(fallbackKeyPath);

		registryKey = null;
		machineText = null;
		for (int pathIndex = 0; pathIndex < keyPaths.Count; pathIndex++)
		{
			registryKey = Registry.LocalMachine.OpenSubKey(DecodeReversed(keyPaths[pathIndex]), false);
			if (registryKey != null)
			{
				try
				{
					machineText = registryKey.GetValue(DecodeReversed(valueName)) as string;
				}
				finally
				{
					registryKey.Close();
					registryKey = null;
				}
				if (machineText != null)
				{
					break;
				}
			}
		}

		// If no string value was found, the text is built by joining three values under a fallback
		// path; missing values are skipped, so the text may be empty.
		if (machineText == null)
		{
			if (IntPtr.Size == 8)
			{
				registryKey = Registry.LocalMachine.OpenSubKey(DecodeReversed(fallbackKeyPath64), false);
			}
			if (registryKey == null)
			{
				registryKey = Registry.LocalMachine.OpenSubKey(DecodeReversed(fallbackKeyPath), false);
			}
			if (registryKey == null)
			{
				// A null key here reaches XorWithKey in BuildLicenseCode.
				return null;
			}
			try
			{
				byte[][] partNames = new byte[][] { firstPartName, secondPartName, thirdPartName };

				machineText = string.Empty;
				for (int partIndex = 0; partIndex < partNames.Length; partIndex++)
				{
					object part = registryKey.GetValue(DecodeReversed(partNames[partIndex]));
					if (part != null)
					{
						machineText += part.ToString();
					}
				}
			}
			finally
			{
				registryKey.Close();
				registryKey = null;
			}
		}

		if (Encoding.Default.GetBytes(machineText) == null)
		{
			return null;
		}
		// Each character emits at most eight bytes, and the loop also stops when the buffer is
		// full, so four bytes per character caps the output.
		byte[] buffer = new byte[machineText.Length * 4];
		int state = 13698171;
		int count = 0;
		// Starting at 255 sends any first character below 256 down the single-byte branch.
		int previous = 255;
		for (int charIndex = 0; charIndex < machineText.Length && count < buffer.Length; charIndex++)
		{
			int current = machineText[charIndex];
			state = state * current + charIndex ^ 1522588;
			// A character above the previous one emits ((difference & 7) + 1) bytes; any other
			// emits one. For text "AB", 'A' gives one byte and 'B' (difference 1) gives two, three
			// in total.
			if (current > previous)
			{
				for (int step = 0; step <= ((current - previous) & 7); step++)
				{
					uint mixed = (uint)((current - previous) * (state + count));
					buffer[count++] = (byte)(mixed & 255);
					state = state + count ^ 7085;
				}
			}
			else
			{
				buffer[count++] = (byte)(state & 255);
				state = state * (previous + current) * 1021 ^ state;
			}
			previous = current;
		}
		byte[] result = new byte[count];
		for (int index = 0; index < count; index++)
		{
			result[index] = buffer[index];
		}
		return result;
	}

	private static byte[] GetPublicKey()
	{
		// Reads the public key of this class's own assembly through three reflection calls; it is
		// not cached, so every decode repeats the lookup.
		object assembly = typeof(Type).GetProperty(assemblyPropertyName).GetValue(typeof(ReflectionBridge), null);
		object assemblyName = assembly.GetType().GetMethod(getNameMethodName, Type.EmptyTypes).Invoke(assembly, null);
		return assemblyName.GetType().GetMethod(getPublicKeyMethodName, Type.EmptyTypes).Invoke(assemblyName, null) as byte[];
	}

	/// <summary>
	/// Like the other date and file helpers below, this resolves a type by name from the assembly
	/// of int and unwraps TargetInvocationException, so callers see the original exception type.
	/// </summary>
	private static int GetDays(long ticks)
	{
		try
		{
			object assembly = typeof(Type).GetProperty(assemblyPropertyName).GetValue(typeof(int), null);
			Type spanType = assembly.GetType().GetMethod(getTypeMethodName, new Type[] { typeof(string) }).Invoke(assembly, new object[] { timeSpanTypeName }) as Type;
			object span = spanType.GetConstructor(new Type[] { typeof(long) }).Invoke(new object[] { ticks });
			return (int)(spanType.GetProperty(daysPropertyName).GetValue(span, null));
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	private static object GetMinDate()
	{
		try
		{
			object assembly = typeof(Type).GetProperty(assemblyPropertyName).GetValue(typeof(int), null);
			return (assembly.GetType().GetMethod(getTypeMethodName, new Type[] { typeof(string) }).Invoke(assembly, new object[] { dateTimeTypeName }) as Type).GetField(minValueFieldName).GetValue(null);
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	private static object GetNow()
	{
		try
		{
			object assembly = typeof(Type).GetProperty(assemblyPropertyName).GetValue(typeof(int), null);
			return (assembly.GetType().GetMethod(getTypeMethodName, new Type[] { typeof(string) }).Invoke(assembly, new object[] { dateTimeTypeName }) as Type).GetProperty(nowPropertyName).GetValue(null, null);
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	private static object CreateDate(long ticks)
	{
		try
		{
			object assembly = typeof(Type).GetProperty(assemblyPropertyName).GetValue(typeof(int), null);
			return (assembly.GetType().GetMethod(getTypeMethodName, new Type[] { typeof(string) }).Invoke(assembly, new object[] { dateTimeTypeName }) as Type).GetConstructor(new Type[] { typeof(long) }).Invoke(new object[] { ticks });
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	private static object CreateDateFromParts(int year, int month, int day, int hour, int minute, int second, int millisecond)
	{
		try
		{
			object assembly = typeof(Type).GetProperty(assemblyPropertyName).GetValue(typeof(int), null);
			return (assembly.GetType().GetMethod(getTypeMethodName, new Type[] { typeof(string) }).Invoke(assembly, new object[] { dateTimeTypeName }) as Type).GetConstructor(new Type[] { typeof(int), typeof(int), typeof(int), typeof(int), typeof(int), typeof(int), typeof(int) }).Invoke(new object[] { year, month, day, hour, minute, second, millisecond });
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	/// <summary>
	/// Rebuilds the date from year, month, day, hour and minute with zero seconds and milliseconds;
	/// any other part of the value is not carried over.
	/// </summary>
	private static object TruncateToMinute(object date)
	{
		try
		{
			Type dateType = date.GetType();
			return CreateDateFromParts((int)dateType.GetProperty(yearPropertyName).GetValue(date, null), (int)dateType.GetProperty(monthPropertyName).GetValue(date, null), (int)dateType.GetProperty(dayPropertyName).GetValue(date, null), (int)dateType.GetProperty(hourPropertyName).GetValue(date, null), (int)dateType.GetProperty(minutePropertyName).GetValue(date, null), 0, 0);
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	private static long GetTicks(object date)
	{
		try
		{
			return (long)date.GetType().GetProperty(ticksPropertyName).GetValue(date, null);
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	/// <summary>
	/// Calls the static method named by compareMethodName on first's runtime type with both values;
	/// callers treat the result as negative, zero or positive.
	/// </summary>
	private static int CompareDates(object first, object second)
	{
		try
		{
			return (int)first.GetType().GetMethod(compareMethodName).Invoke(null, new object[] { first, second });
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	/// <summary>
	/// Takes the first four-parameter constructor with a leading string in the order
	/// GetConstructors returns them, and passes three fixed integers after the path.
	/// </summary>
	private static object OpenStateFileForReading(string path)
	{
		object stream = null;
		try
		{
			object assembly = typeof(Type).GetProperty(assemblyPropertyName).GetValue(typeof(int), null);
			foreach (ConstructorInfo constructor in (assembly.GetType().GetMethod(getTypeMethodName, new Type[] { typeof(string) }).Invoke(assembly, new object[] { fileStreamTypeName }) as Type).GetConstructors())
			{
				ParameterInfo[] parameters = constructor.GetParameters();
				if (parameters.Length == 4 && parameters[0].ParameterType == typeof(string))
				{
					stream = constructor.Invoke(new object[] { path, 3, 1, 7 });
					break;
				}
			}
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
		return stream;
	}

	/// <summary>
	/// Same constructor search as above, for three parameters, with two fixed integers after the
	/// path.
	/// </summary>
	private static object CreateStateFileForWriting(string path)
	{
		object stream = null;
		try
		{
			object assembly = typeof(Type).GetProperty(assemblyPropertyName).GetValue(typeof(int), null);
			foreach (ConstructorInfo constructor in (assembly.GetType().GetMethod(getTypeMethodName, new Type[] { typeof(string) }).Invoke(assembly, new object[] { fileStreamTypeName }) as Type).GetConstructors())
			{
				ParameterInfo[] parameters = constructor.GetParameters();
				if (parameters.Length == 3 && parameters[0].ParameterType == typeof(string))
				{
					stream = constructor.Invoke(new object[] { path, 2, 2 });
					break;
				}
			}
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
		return stream;
	}

	private static void WriteStream(object stream, byte[] buffer, int offset, int count)
	{
		try
		{
			stream.GetType().GetMethod(writeMethodName, new Type[] { typeof(byte[]), typeof(int), typeof(int) }).Invoke(stream, new object[] { buffer, offset, count });
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	private static void ReadStream(object stream, byte[] buffer, int offset, int count)
	{
		try
		{
			stream.GetType().GetMethod(readMethodName, new Type[] { typeof(byte[]), typeof(int), typeof(int) }).Invoke(stream, new object[] { buffer, offset, count });
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	private static void SeekStream(object stream, long offset, int origin)
	{
		try
		{
			stream.GetType().GetMethod(seekMethodName).Invoke(stream, new object[] { offset, origin });
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	/// <summary>
	/// A null stream is skipped, which the finally in BuildLicenseCode depends on when no file was
	/// opened.
	/// </summary>
	private static void CloseStream(object stream)
	{
		if (stream != null)
		{
			stream.GetType().GetMethod(closeMethodName, Type.EmptyTypes).Invoke(stream, null);
		}
	}

	private static long GetStreamLength(object stream)
	{
		return (long)stream.GetType().GetProperty(lengthPropertyName).GetValue(stream, null);
	}

	private static bool FileExists(string path)
	{
		try
		{
			object assembly = typeof(Type).GetProperty(assemblyPropertyName).GetValue(typeof(int), null);
			return (bool)((assembly.GetType().GetMethod(getTypeMethodName, new Type[] { typeof(string) }).Invoke(assembly, new object[] { fileTypeName }) as Type).GetMethod(existsMethodName).Invoke(null, new object[] { path }));
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	/// <summary>
	/// Only bit 1 is cleared from the attribute value; other attributes are written back unchanged.
	/// </summary>
	private static void ClearReadOnly(string path)
	{
		try
		{
			object assembly = typeof(Type).GetProperty(assemblyPropertyName).GetValue(typeof(int), null);
			Type fileType = assembly.GetType().GetMethod(getTypeMethodName, new Type[] { typeof(string) }).Invoke(assembly, new object[] { fileTypeName }) as Type;
			int attributes = (int)fileType.GetMethod(getAttributesMethodName).Invoke(null, new object[] { path });
			attributes &= ~1;
			fileType.GetMethod(setAttributesMethodName).Invoke(null, new object[] { path, attributes });
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	private static object GetLastWriteTime(string path)
	{
		try
		{
			object assembly = typeof(Type).GetProperty(assemblyPropertyName).GetValue(typeof(int), null);
			return (assembly.GetType().GetMethod(getTypeMethodName, new Type[] { typeof(string) }).Invoke(assembly, new object[] { fileTypeName }) as Type).GetMethod(getLastWriteTimeMethodName).Invoke(null, new object[] { path });
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	private static object GetLastAccessTime(string path)
	{
		try
		{
			object assembly = typeof(Type).GetProperty(assemblyPropertyName).GetValue(typeof(int), null);
			return (assembly.GetType().GetMethod(getTypeMethodName, new Type[] { typeof(string) }).Invoke(assembly, new object[] { fileTypeName }) as Type).GetMethod(getLastAccessTimeMethodName).Invoke(null, new object[] { path });
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	private static object GetCreationTime(string path)
	{
		try
		{
			object assembly = typeof(Type).GetProperty(assemblyPropertyName).GetValue(typeof(int), null);
			return (assembly.GetType().GetMethod(getTypeMethodName, new Type[] { typeof(string) }).Invoke(assembly, new object[] { fileTypeName }) as Type).GetMethod(getCreationTimeMethodName).Invoke(null, new object[] { path });
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	private static string CombinePath(string first, string second)
	{
		try
		{
			object assembly = typeof(Type).GetProperty(assemblyPropertyName).GetValue(typeof(int), null);
			return (string)((assembly.GetType().GetMethod(getTypeMethodName, new Type[] { typeof(string) }).Invoke(assembly, new object[] { pathTypeName }) as Type).GetMethod(combineMethodName, new Type[] { typeof(string), typeof(string) }).Invoke(null, new object[] { first, second }));
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	/// <summary>
	/// Returns an empty string when the path has no parent, so lookups from a root fall back to a
	/// relative combined path.
	/// </summary>
	private static string GetParentDirectory(string path)
	{
		try
		{
			object assembly = typeof(Type).GetProperty(assemblyPropertyName).GetValue(typeof(int), null);
			object parent = (assembly.GetType().GetMethod(getTypeMethodName, new Type[] { typeof(string) }).Invoke(assembly, new object[] { directoryTypeName }) as Type).GetMethod(getParentMethodName).Invoke(null, new object[] { path });
			if (parent == null)
			{
				return string.Empty;
			}
			return (string)parent.GetType().GetProperty(fullNamePropertyName).GetValue(parent, null);
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	/// <summary>
	/// Compared by exact type in BuildLicenseCode's catch blocks; a null result matches no
	/// exception.
	/// </summary>
	private static Type GetFirstIgnoredExceptionType()
	{
		try
		{
			object assembly = typeof(Type).GetProperty(assemblyPropertyName).GetValue(typeof(int), null);
			return assembly.GetType().GetMethod(getTypeMethodName, new Type[] { typeof(string) }).Invoke(assembly, new object[] { firstIgnoredExceptionTypeName }) as Type;
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}

	private static Type GetSecondIgnoredExceptionType()
	{
		try
		{
			object assembly = typeof(Type).GetProperty(assemblyPropertyName).GetValue(typeof(int), null);
			return assembly.GetType().GetMethod(getTypeMethodName, new Type[] { typeof(string) }).Invoke(assembly, new object[] { secondIgnoredExceptionTypeName }) as Type;
		}
		catch (TargetInvocationException error)
		{
			throw error.InnerException;
		}
	}
}
