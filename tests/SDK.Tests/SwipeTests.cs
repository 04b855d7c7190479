/*
 * Drives the static Swipe reader from a hex line file and checks what reaches its item and event
 * callbacks. Each swipe test writes lines of item number, format number and hex bytes to a temp
 * file. It hands the path over through the TORRADOR_SWIPE_FILE variable in Initialise, waits up to
 * five seconds for END_OF_SWIPE_DATA, and calls Shutdown before asserting, because Swipe state is
 * static and outlives a test. The struct tests marshal a managed value to raw bytes so the reader
 * must rebuild the same managed type. The RTE test instead reads the command log named by
 * TORRADOR_RTE_LOG.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using TORRADOR.Readers.FullPage;
using TORRADOR.Readers.Modules;
using Xunit;

namespace SDK.Tests
{
    public class SwipeTests
    {
        /// <summary>
        /// Items in arrival order as the item callback delivers them; locked because the callbacks
        /// can run while the test thread is blocked waiting on mEnd.
        /// </summary>
        readonly List<(Swipe.SwipeItem Item, object Data)> mData = new List<(Swipe.SwipeItem, object)>();
        readonly List<EventCode> mEvents = new List<EventCode>();
        /// <summary>
        /// Set only by END_OF_SWIPE_DATA, so a wait on it times out if the swipe never finishes or
        /// is stopped first.
        /// </summary>
        readonly ManualResetEventSlim mEnd = new ManualResetEventSlim();

        /// <summary>
        /// Builds one swipe file line as item number, format number and upper-case hex without
        /// separators; for bytes 41 42 43, BitConverter writes 41-42-43 and removing the dashes
        /// leaves 414243.
        /// </summary>
        static string Line(Swipe.SwipeItem eItem, DataFormat eFormat, byte[] data)
        {
            return (int)eItem + " " + (int)eFormat + " " + BitConverter.ToString(data).Replace("-", "");
        }

        /// <summary>
        /// Copies a marshalable value's unmanaged layout into a byte array through a temporary
        /// HGlobal block of Marshal.SizeOf bytes, then writes it as a DF_STRUCT line.
        /// </summary>
        static string StructLine(Swipe.SwipeItem eItem, object data)
        {
            int nSize = Marshal.SizeOf(data.GetType());
            IntPtr ptr = Marshal.AllocHGlobal(nSize);
            // false because the block was just allocated, so there is no earlier structure in it
            // to destroy.
            Marshal.StructureToPtr(data, ptr, false);
            byte[] bytes = new byte[nSize];
            Marshal.Copy(ptr, bytes, 0, nSize);
            Marshal.FreeHGlobal(ptr);
            return Line(eItem, DataFormat.DF_STRUCT, bytes);
        }

        /// <summary>
        /// Default settings that differ only in device type; the protocol name gets a 260-element
        /// array instead of being left null.
        /// </summary>
        static Swipe.SwipeSettings Settings(Swipe.DeviceType eDevice)
        {
            Swipe.SwipeSettings settings = new Swipe.SwipeSettings();
            settings.Hardware.DeviceType = eDevice;
            settings.Protocol.ProtocolName = new char[260];
            return settings;
        }

        ErrorCode Initialise(string strSwipeFile, Swipe.DeviceType eDevice = Swipe.DeviceType.RTE670X_FAMILY)
        {
            // Set before Initialise; a null path deletes the variable, so the RTE test runs with
            // no swipe file.
            Environment.SetEnvironmentVariable("TORRADOR_SWIPE_FILE", strSwipeFile);
            // Data and events are recorded under locks, and END_OF_SWIPE_DATA also releases any
            // test waiting on mEnd.
            return Swipe.Initialise(Settings(eDevice), (item, data) => { lock (mData) mData.Add((item, data)); },
                e => { lock (mEvents) mEvents.Add(e); if (e == EventCode.END_OF_SWIPE_DATA) mEnd.Set(); });
        }

        /// <summary>
        /// One case per struct-typed swipe item, pairing the item with a value of the managed type
        /// it should arrive as.
        /// </summary>
        public static IEnumerable<object[]> StructItems()
        {
            Swipe.AtbTrackData track = new Swipe.AtbTrackData { Block1 = "B1", Block2 = "B2", Block3 = "B3" };
            yield return new object[] { Swipe.SwipeItem.MSR_DATA, new Swipe.MsrData { Track1 = "%B4111^DOE/JOHN^?", Track2 = ";4111=2512?", Track3 = "" } };
            yield return new object[] { Swipe.SwipeItem.ATB_DATA, new Swipe.AtbData { Track1 = track, Track2 = track, Track3 = track, Track4 = track } };
            yield return new object[] { Swipe.SwipeItem.RTE_QA_DATA, new Swipe.RTEQAData { CodelineCount = 2, ColumnCount = 44, ClearAreaPresent = 1, SpotCount = 3, Line1 = new Swipe.RTEQALineData { HasData = 1, CharCount = 44, AverageStrokeWidth = 1.5f }, Line2 = new Swipe.RTEQALineData { CharCount = 30 } } };
            yield return new object[] { Swipe.SwipeItem.RTE_DATA, new Swipe.RTESwipeData { DeviceType = Swipe.RTEProtocolDevice.OCR, MessageType = Swipe.RTEProtocolMessageType.DATA, BCC = 0x5A, OCRFlagByte = 1 } };
            yield return new object[] { Swipe.SwipeItem.MUSE_DATA, new Swipe.MuseSwipeData { DeviceType = Swipe.MuseProtocolDevice.MSR, CrcHigh = 0x12, CrcLow = 0x34 } };
            yield return new object[] { Swipe.SwipeItem.CUTE_DATA, new Swipe.CuteSwipeData { DeviceType = Swipe.CuteProtocolDevice.ATB } };
            yield return new object[] { Swipe.SwipeItem.MAGMSR_DATA, new Swipe.MagtekMsrSwipeData { CardEncodeType = Swipe.MagtekMsrProtocolCardType.AAMVA } };
            yield return new object[] { Swipe.SwipeItem.TECS_DATA, new Swipe.TecsSwipeData { DeviceType = Swipe.TecsProtocolDevice.OCR } };
            yield return new object[] { Swipe.SwipeItem.OCR_CODELINE, new CodelineData { Data = "P<UTOERIKSSON<<ANNA<MARIA" } };
            yield return new object[] { Swipe.SwipeItem.SWIPE_BARCODE_PDF417, new Swipe.SwipeBarcodePDF417Data { DataField = "@ANSI 636014" } };
            yield return new object[] { Swipe.SwipeItem.SWIPE_BARCODE_1D_128, new Swipe.SwipeBarcodeCode128Data { DataField = "CODE128" } };
            yield return new object[] { Swipe.SwipeItem.SWIPE_BARCODE_1D_3_OF_9, new Swipe.SwipeBarcodeCode39Data { DataField = "CODE39" } };
            // Only the first of the 64 element slots is filled, matching DataElementCount of 1.
            AAMVAData aamva = new AAMVAData { FileType = "ANSI ", IIN = "636014", AAMVAVersion = 9, Sex = "Male", DataElementCount = 1, DataElements = new AAMVADataElement[64] };
            aamva.DataElements[0] = new AAMVADataElement { ID = "DCS", Value = "PUBLIC" };
            yield return new object[] { Swipe.SwipeItem.SWIPE_AAMVA_DATA, aamva };
        }

        /// <summary>
        /// Round-trips each StructItems value: its raw bytes go into the file as a single DF_STRUCT
        /// line, and the callback must produce exactly one item of the same type and content.
        /// </summary>
        [Theory]
        [MemberData(nameof(StructItems))]
        public void Swipe_StructItemsArriveAsTheirManagedTypes(Swipe.SwipeItem eItem, object expected)
        {
            string strFile = TestImages.TempPath(".swipe");
            File.WriteAllText(strFile, StructLine(eItem, expected) + "\n");

            Assert.Equal(ErrorCode.ERROR_NONE, Initialise(strFile));
            Assert.True(mEnd.Wait(5000));
            Swipe.Shutdown();

            var received = Assert.Single(mData);
            Assert.Equal(eItem, received.Item);
            Assert.IsType(expected.GetType(), received.Data);
            // AAMVAData is checked through its identifying fields and its one filled element
            // instead of whole-value equality.
            if (expected is AAMVAData aamva)
            {
                AAMVAData data = (AAMVAData)received.Data;
                Assert.Equal((aamva.IIN, aamva.Sex, 1, "DCS", "PUBLIC"), (data.IIN, data.Sex, data.DataElementCount, data.DataElements[0].ID, data.DataElements[0].Value));
            }
            else
            {
                Assert.Equal(expected, received.Data);
            }
        }

        /// <summary>
        /// A DF_STRING codeline and a DF_BINARY block must arrive in file order as a string and a
        /// byte array, framed by exactly one START and one END event.
        /// </summary>
        [Fact]
        public void Swipe_DeliversTextAndBytesBetweenTheSwipeEvents()
        {
            string strFile = TestImages.TempPath(".swipe");
            File.WriteAllLines(strFile, new[] { Line(Swipe.SwipeItem.OCR_CODELINE, DataFormat.DF_STRING, new byte[] { 0x41, 0x42, 0x43 }), Line(Swipe.SwipeItem.WHOLE_DATA, DataFormat.DF_BINARY, new byte[] { 1, 2, 0xFF }) });

            Assert.Equal(ErrorCode.ERROR_NONE, Initialise(strFile));
            Assert.True(Swipe.IsInitialised());
            // Changing the device type while a swipe run is active is still accepted.
            Assert.Equal(ErrorCode.ERROR_NONE, Swipe.UpdateSettings(Settings(Swipe.DeviceType.MAGTEK_MSR)));
            Assert.True(mEnd.Wait(5000));
            Assert.Equal(ErrorCode.ERROR_NONE, Swipe.Shutdown());

            Assert.Equal(new List<EventCode> { EventCode.START_OF_SWIPE_DATA, EventCode.END_OF_SWIPE_DATA }, mEvents);
            // The DF_STRING bytes 41 42 43 are delivered as the text ABC.
            Assert.Equal((Swipe.SwipeItem.OCR_CODELINE, (object)"ABC"), mData[0]);
            Assert.Equal(Swipe.SwipeItem.WHOLE_DATA, mData[1].Item);
            Assert.Equal(new byte[] { 1, 2, 0xFF }, mData[1].Data);
            // After Shutdown the reader reports itself uninitialised, and UpdateSettings refuses
            // with ERROR_NOT_INITIALISED.
            Assert.False(Swipe.IsInitialised());
            Assert.Equal(ErrorCode.ERROR_NOT_INITIALISED, Swipe.UpdateSettings(Settings(Swipe.DeviceType.MAGTEK_MSR)));
        }

        [Fact]
        public void Swipe_AfterShutdownNothingReachesTheCallbacks()
        {
            string strFile = TestImages.TempPath(".swipe");
            File.WriteAllText(strFile, Line(Swipe.SwipeItem.OCR_CODELINE, DataFormat.DF_STRING, new byte[] { 0x41 }) + "\n");

            Assert.Equal(ErrorCode.ERROR_NONE, Initialise(strFile));
            // Shutdown straight after Initialise must stop delivery before it starts: not even
            // START_OF_SWIPE_DATA may be recorded, and the 500 ms wait for END must time out.
            Assert.Equal(ErrorCode.ERROR_NONE, Swipe.Shutdown());

            Assert.False(mEnd.Wait(500));
            Assert.Empty(mData);
            Assert.Empty(mEvents);
        }

        /// <summary>
        /// RTE commands must be refused before Initialise and on a non-RTE device, and must
        /// otherwise be written to the TORRADOR_RTE_LOG file, one line per command.
        /// </summary>
        [Fact]
        public void RTE_CommandsReachTheReaderAsTheirCharacters()
        {
            string strLog = TestImages.TempPath(".rte");
            Environment.SetEnvironmentVariable("TORRADOR_RTE_LOG", strLog);
            Assert.Equal(ErrorCode.ERROR_NOT_INITIALISED, Swipe.RTE_ResetDevice(Swipe.RTEProtocolDevice.DEVICE));

            Initialise(null, Swipe.DeviceType.MAGTEK_MSR);
            // A MAGTEK_MSR reader rejects RTE commands with ERROR_UNSUPPORTED_DEVICE, and by the
            // final check this call logs nothing.
            Assert.Equal(ErrorCode.ERROR_UNSUPPORTED_DEVICE, Swipe.RTE_EnableDevice(Swipe.RTEProtocolDevice.OCR));
            Swipe.Shutdown();

            // Default device type RTE670X_FAMILY, with the swipe file variable cleared.
            Initialise(null);
            Assert.Equal(ErrorCode.ERROR_NONE, Swipe.RTE_EnableDevice(Swipe.RTEProtocolDevice.OCR));
            Assert.Equal(ErrorCode.ERROR_NONE, Swipe.RTE_DisableDevice(Swipe.RTEProtocolDevice.MSR));
            Assert.Equal(ErrorCode.ERROR_NONE, Swipe.RTE_Inquire(Swipe.RTEProtocolDevice.DEVICE, Swipe.RTEProtocolTrackValue.ALL_TRACKS));
            Assert.Equal(ErrorCode.ERROR_NONE, Swipe.RTE_OperateLED(Swipe.RTEProtocolDevice.OCR, Swipe.RTEProtocolLEDStatus.GREEN, Swipe.RTEProtocolLEDOperation.BLINK));
            Assert.Equal(ErrorCode.ERROR_NONE, Swipe.RTE_OperateBuzzer(Swipe.RTEProtocolBuzzerTone.WARBLE, 250));
            Assert.Equal(ErrorCode.ERROR_NONE, Swipe.RTE_ResetDevice(Swipe.RTEProtocolDevice.SMARTCARD));
            Swipe.Shutdown();

            // Each line is a command word followed by the letters the enum values are sent as, for
            // example MSR as C and the DEVICE inquiry as 0 with A for ALL_TRACKS; the buzzer
            // duration stays numeric.
            Assert.Equal(new[] { "ENABLE O", "DISABLE C", "INQUIRE 0 A", "LED O G B", "BUZZER W 250", "RESET S" }, File.ReadAllLines(strLog));
        }
    }
}
