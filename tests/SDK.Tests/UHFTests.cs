/*
 * Exercises the static UHF reader against a tag list file named by TORRADOR_UHF_TAGS. Each test
 * gets a new instance whose constructor writes two tag lines and initialises UHF, and Dispose
 * shuts UHF down again. Reads report through the data callback, which copies each native buffer
 * into mData with its sequence number and format. They also report through the event callback,
 * which records the event and sets mDone. Struct results are rebuilt from the copied bytes with
 * ToStruct.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using TORRADOR.Readers.FullPage;
using TORRADOR.Readers.Interop;
using TORRADOR.Readers.Modules;
using Xunit;

namespace SDK.Tests
{
    public class UHFTests : IDisposable
    {
        /// <summary>
        /// The hex of these EPCs is the first field of the two tag lines, so each result can be
        /// matched to its tag.
        /// </summary>
        static readonly byte[] EPC1 = { 0x30, 0x08, 0x33, 0xB2, 0xDD, 0xD9, 0x01, 0x40, 0x00, 0x00, 0x00, 0x01 };
        static readonly byte[] EPC2 = { 0xE2, 0x00, 0x00, 0x17 };

        readonly List<(int Sequence, DataFormat Format, byte[] Data)> mData = new List<(int, DataFormat, byte[])>();
        readonly List<EventCode> mEvents = new List<EventCode>();
        readonly ManualResetEventSlim mDone = new ManualResetEventSlim();
        /// <summary>
        /// Kept in fields so that the same delegate objects are passed to every UHF call in a test.
        /// </summary>
        readonly LowLevel.DataDelegate mDataCallback;
        readonly LowLevel.EventDelegate mEventCallback;

        public UHFTests()
        {
            string strTags = TestImages.TempPath(".tags");
            // Each line holds an EPC followed by further hex fields that the ID and memory tests
            // read back; the second line's tag is EPC2.
            File.WriteAllLines(strTags, new[] { "300833B2DDD9014000000001 E2801130200020A1B2C3D4E5F6A7 0011223344556677", "E2000017 E2003412 AABB" });
            Environment.SetEnvironmentVariable("TORRADOR_UHF_TAGS", strTags);
            mDataCallback = (param, seq, format, len, ptr) =>
            {
                byte[] data = new byte[len];
                Marshal.Copy(ptr, data, 0, len);
                lock (mData) mData.Add((seq, format, data));
            };
            // Any event sets mDone, not only a completion.
            mEventCallback = (param, e) => { lock (mEvents) mEvents.Add(e); mDone.Set(); };
            UHFSettings settings = new UHFSettings();
            Assert.Equal(ErrorCode.ERROR_NONE, UHF.Initialise(ref settings));
        }

        public void Dispose()
        {
            UHF.Shutdown();
        }

        /// <summary>
        /// Pins the array so its address stays fixed while PtrToStructure reads from it, then
        /// releases the pin.
        /// </summary>
        static T ToStruct<T>(byte[] data)
        {
            GCHandle pin = GCHandle.Alloc(data, GCHandleType.Pinned);
            T value = (T)Marshal.PtrToStructure(pin.AddrOfPinnedObject(), typeof(T));
            pin.Free();
            return value;
        }

        [Fact]
        public void GetEPC_GivesTheEPCOfEachTagInTheField()
        {
            Assert.True(UHF.IsInitialised());
            // Blocking call: both tags' data and the completion event are in place on return, and
            // each item carries the sequence number 7 passed in.
            Assert.Equal(ErrorCode.ERROR_NONE, UHF.GetEPC(true, mDataCallback, IntPtr.Zero, 7, null, mEventCallback));

            Assert.Equal(2, mData.Count);
            Assert.Equal((7, DataFormat.DF_BINARY), (mData[0].Sequence, mData[0].Format));
            Assert.Equal(EPC1, mData[0].Data);
            Assert.Equal(EPC2, mData[1].Data);
            Assert.Equal(new List<EventCode> { EventCode.UHF_READ_COMPLETE }, mEvents);
        }

        [Fact]
        public void GetTagsInField_NonBlocking_DeliversFromAThread()
        {
            using (ManualResetEvent handle = new ManualResetEvent(false))
            {
                // Non-blocking call with a wait handle; the test waits for the event instead and
                // expects both EPCs to have been delivered by then.
                Assert.Equal(ErrorCode.ERROR_NONE, UHF.GetTagsInField(false, mDataCallback, IntPtr.Zero, 1, handle, mEventCallback));
                Assert.True(mDone.Wait(5000));
            }

            Assert.Equal(new[] { EPC1, EPC2 }, new[] { mData[0].Data, mData[1].Data });
        }

        [Fact]
        public void GetTagID_GivesTheIDDataOfTheTagWithThatUID()
        {
            // Looks the tag up by EPC1 and expects its second field: the raw buffer is the field's
            // first 8 bytes, and the serial number is the six bytes from index 6, overlapping the
            // raw buffer's last two.
            Assert.Equal(ErrorCode.ERROR_NONE, UHF.GetTagID(true, mDataCallback, IntPtr.Zero, 2, null, mEventCallback, EPC1));

            UHFTagIDData id = ToStruct<UHFTagIDData>(Assert.Single(mData).Data);
            Assert.Equal(new byte[] { 0xE2, 0x80, 0x11, 0x30, 0x20, 0x00, 0x20, 0xA1 }, id.puRawDataBuffer);
            Assert.Equal((8u, (ushort)0xE2, (ushort)0x801, (ushort)0x130), (id.puRawDataBufferSize, id.puManufacturerID, id.puMaskDesignerID, id.puModelNumber));
            Assert.Equal(new byte[] { 0x20, 0xA1, 0xB2, 0xC3, 0xD4, 0xE5 }, id.puSerialNumber);
        }

        [Fact]
        public void GetMemoryBankData_GivesTheBytesAskedFor()
        {
            // Offset 1 and length 4 on EPC1's tag yield 22 33 44 55, which start at the third byte
            // of its last field 0011223344556677; puUIDLen is 12, the length of EPC1.
            Assert.Equal(ErrorCode.ERROR_NONE, UHF.GetMemoryBankData(true, UHF.MemoryBank.MB_USER, 1, 4, mDataCallback, IntPtr.Zero, 3, null, mEventCallback, EPC1));
            Assert.Equal(ErrorCode.ERROR_NONE, UHF.GetTagMemoryFromMap(true, EPC2, mDataCallback, IntPtr.Zero, 4, null, mEventCallback));

            UHFTagMemoryData bank = ToStruct<UHFTagMemoryData>(mData[0].Data);
            Assert.Equal((UHF.MemoryBank.MB_USER, 1u, 4u, 12u), (bank.puMemoryBank, bank.puBankOffset, bank.puDataBufferLen, bank.puUIDLen));
            // The buffer can be longer than the data, so only the leading data bytes are compared.
            Assert.Equal(new byte[] { 0x22, 0x33, 0x44, 0x55 }, new ArraySegment<byte>(bank.puDataBuffer, 0, 4));
            UHFTagMemoryData map = ToStruct<UHFTagMemoryData>(mData[1].Data);
            Assert.Equal(new byte[] { 0xAA, 0xBB }, new ArraySegment<byte>(map.puDataBuffer, 0, (int)map.puDataBufferLen));
            Assert.Equal(new List<EventCode> { EventCode.UHF_READ_COMPLETE, EventCode.UHF_READ_COMPLETE }, mEvents);
        }

        [Fact]
        public void UHF_UnknownUIDTimesOutAndCallsNeedInitialise()
        {
            // A UID that matches no tag still returns ERROR_NONE; the failure shows only as a
            // UHF_READ_TIMEOUT event with no data.
            Assert.Equal(ErrorCode.ERROR_NONE, UHF.GetTagID(true, mDataCallback, IntPtr.Zero, 5, null, mEventCallback, new byte[] { 1, 2, 3 }));
            Assert.Empty(mData);
            Assert.Equal(new List<EventCode> { EventCode.UHF_READ_TIMEOUT }, mEvents);

            // Shut down explicitly to check the uninitialised state; Dispose calls Shutdown again
            // afterwards and ignores its result.
            Assert.Equal(ErrorCode.ERROR_NONE, UHF.Shutdown());
            Assert.False(UHF.IsInitialised());
            Assert.Equal(ErrorCode.ERROR_NOT_INITIALISED, UHF.GetEPC(true, mDataCallback, IntPtr.Zero, 6, null, mEventCallback));
        }
    }
}
