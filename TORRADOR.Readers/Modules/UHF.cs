/*
 * Wraps the native UHF RFID functions. Initialise, Shutdown and IsInitialised forward directly to
 * LowLevelAPI. The tag operations turn their optional managed arguments into the raw forms
 * LowLevelAPI expects: null delegates become null, a WaitHandle becomes its OS handle, and a tag
 * UID array is pinned and passed as an address and a byte length. Results come back through the
 * caller's data and event delegates and the optional wait handle, so the caller keeps those
 * objects alive until the operation completes. No state is kept in this class between calls.
 */
using System;
using TORRADOR.Readers.FullPage;
using TORRADOR.Readers.Interop;
using System.Threading;
using System.Runtime.InteropServices;

namespace TORRADOR.Readers.Modules
{
    /// <summary>
    /// UHF module
    /// </summary>
    public class UHF
    {
        #region Enums
        /// <summary>
        /// UHF Tag ID memory bank definitions
        /// </summary>
        public enum MemoryBank
        {
            /// <summary>
            /// UHF reserved memory bank
            /// </summary>
            MB_RESERVED  = 0,
            /// <summary>
            /// UHF EPC memory bank
            /// </summary>
            MB_EPC = 1,
            /// <summary>
            /// UHF TID memory bank
            /// </summary>
            MB_TID = 2,
            /// <summary>
            /// UHF user memory bank
            /// </summary>
            MB_USER = 3
        }
        #endregion
        #region Methods
        /// <summary>
        /// Initialisation for UHF
        /// </summary>
        public static ErrorCode Initialise(ref UHFSettings aUHFSettings)
        {
            // ref passes the caller's own UHFSettings, so any value the native layer writes back
            // lands in the caller's variable.
            return LowLevelAPI.UHFInitialise(ref aUHFSettings);
        }

        /// <summary>
        /// Deinitialisation for UHF
        /// </summary>
        public static ErrorCode Shutdown()
        {
            // Forwards directly; no managed state needs clearing because this class holds none.
            return LowLevelAPI.UHFShutdown();
        }

        /// <summary>
        /// To find whether UHF is initialised
        /// </summary>
        public static bool IsInitialised()
        {
            // The initialised state lives only in the native layer.
            return LowLevelAPI.UHFIsInitialised();
        }

        /// <summary>
        /// Performs a search for UHF tags in the field and gets the EPC value.
        /// </summary>
        /// <param name="aBlocking">Blocking or non-blocking</param>
        /// <param name="aDataCallback">Handler for data available event.</param>
        /// <param name="aParam">Pointer to user data that will be made avaialble to the user during the operation-complete "callback".</param>
        /// <param name="aSequenceNumber">Sequence Number.</param>
        /// <param name="aEvent">Event to be triggered when finished.</param>
        /// <param name="aEventCallback">Handler for EOF event.</param>
        public static ErrorCode GetEPC(bool aBlocking, LowLevel.DataDelegate aDataCallback, IntPtr aParam, int aSequenceNumber, WaitHandle aEvent, LowLevel.EventDelegate aEventCallback)
        {
            // Null stays null, so the native layer sees no handler. Every delegate type already
            // derives from MulticastDelegate, so a non-null argument converts without a cast.
            MulticastDelegate dataDelegate = null;
            MulticastDelegate eventDelegate = null;
            if (aDataCallback != null)
            {
                dataDelegate = aDataCallback;
            }
            if (aEventCallback != null)
            {
                eventDelegate = aEventCallback;
            }

            // Stays IntPtr.Zero when no completion event is wanted.
            IntPtr pNativeEvent = IntPtr.Zero;
            if (aEvent != null)
            {
                // DangerousGetHandle returns the raw handle without adding a reference. The
                // WaitHandle must therefore stay undisposed until the native side has signalled
                // it, or the native layer is left holding a closed handle.
                pNativeEvent = aEvent.SafeWaitHandle.DangerousGetHandle();
            }

            // aParam and aSequenceNumber are forwarded untouched. Nothing in this method
            // references the delegates after the call returns, so a non-blocking caller must hold
            // them itself until the event callback arrives.
            return LowLevelAPI.UHFGetEPC(aBlocking, dataDelegate, aParam, aSequenceNumber, pNativeEvent, eventDelegate);
        }

        /// <summary>
        /// Get Tag ID - performs an inventory of the UHF tags in the field and returns the TID bank value from the tag with the specified EPC value.
        /// </summary>
        /// <param name="aBlocking">Blocking or non-blocking</param>
        /// <param name="aDataCallback">Handler for data available event.</param>
        /// <param name="aParam">Pointer to user data that will be made avaialble to the user during the operation-complete "callback".</param>
        /// <param name="aSequenceNumber">Sequence Number.</param>
        /// <param name="aEvent">Event to be triggered when finished.</param>
        /// <param name="aEventCallback">Handler for EOF event.</param>
        /// <param name="aUID">The ID of the specific tag to the retrieved.</param>
        public static ErrorCode GetTagID(bool aBlocking, LowLevel.DataDelegate aDataCallback, IntPtr aParam, int aSequenceNumber, WaitHandle aEvent, LowLevel.EventDelegate aEventCallback, byte[] aUID)
        {
            // Delegate and wait-handle conversion works as in GetEPC.
            MulticastDelegate dataDelegate = null;
            MulticastDelegate eventDelegate = null;
            if (aDataCallback != null)
            {
                dataDelegate = aDataCallback;
            }
            if (aEventCallback != null)
            {
                eventDelegate = aEventCallback;
            }

            IntPtr pNativeEvent = IntPtr.Zero;
            if (aEvent != null)
            {
                pNativeEvent = aEvent.SafeWaitHandle.DangerousGetHandle();
            }

            // IntPtr.Zero with size 0 means "no UID"; this is what the native call receives when
            // aUID is null or empty.
            IntPtr uidBuffer = IntPtr.Zero;
            uint sizeOfUID = 0;
            // A default GCHandle is unallocated, so the IsAllocated test below skips Free when
            // nothing was pinned.
            GCHandle uidBufferPin = new GCHandle();
            if (aUID != null && aUID.Length > 0)
            {
                // Pinning stops the garbage collector from moving the array while the native code
                // reads it through the raw address. For a 12-byte UID, the call receives that
                // address and sizeOfUID 12.
                uidBufferPin = GCHandle.Alloc(aUID, GCHandleType.Pinned);
                uidBuffer = uidBufferPin.AddrOfPinnedObject();
                sizeOfUID = (uint)aUID.Length;
            }

            // The UID address comes after the delegates and event handle, followed by its length
            // in bytes.
            ErrorCode err = LowLevelAPI.UHFGetTagID(aBlocking, dataDelegate, aParam, aSequenceNumber, pNativeEvent, eventDelegate, uidBuffer, sizeOfUID);
           
            // The pin lasts only until the native call returns; after that the array may move, so
            // the address is valid to the native side only within the call.
            if (uidBufferPin.IsAllocated)
            {
                uidBufferPin.Free();
            }

            return err;
        }

        /// <summary>
        /// Get Memory Bank Data - performs an inventory of the UHF tags in the field and returns the memory bank value from the tag with the specified UID value.
        /// </summary>
        /// <param name="aBlocking">Blocking or non-blocking</param>
        /// <param name="aMemoryBank">Correspond to MB_EPC or MB_TID.</param>
        /// <param name="aOffset">Address of the word in that memory bank to begin the read.</param>
        /// <param name="aByteCount">Sizes of the buffers.</param>
        /// <param name="aDataCallback">Handler for data available event.</param>
        /// <param name="aParam">Pointer to user data that will be made avaialble to the user during the operation-complete "callback".</param>
        /// <param name="aSequenceNumber">SequenceNumber</param>
        /// <param name="aEvent">Event to be triggered when finished.</param>
        /// <param name="aEventCallback">Handler for EOF event.</param>
        /// <param name="aUID">The ID of the specific tag to the retrieved.</param>
        public static ErrorCode GetMemoryBankData(bool aBlocking, MemoryBank aMemoryBank, uint aOffset, uint aByteCount, LowLevel.DataDelegate aDataCallback, IntPtr aParam, int aSequenceNumber, WaitHandle aEvent, LowLevel.EventDelegate aEventCallback, byte[] aUID)
        {
            // Delegate, wait-handle and UID handling follow GetTagID exactly.
            MulticastDelegate dataDelegate = null;
            MulticastDelegate eventDelegate = null;
            if (aDataCallback != null)
            {
                dataDelegate = aDataCallback;
            }
            if (aEventCallback != null)
            {
                eventDelegate = aEventCallback;
            }

            IntPtr pNativeEvent = IntPtr.Zero;
            if (aEvent != null)
            {
                pNativeEvent = aEvent.SafeWaitHandle.DangerousGetHandle();
            }

            IntPtr uidBuffer = IntPtr.Zero;
            uint sizeOfUID = 0;
            GCHandle uidBufferPin = new GCHandle();
            // An empty array is treated like null, so no tag filter address is sent.
            if (aUID != null && aUID.Length > 0)
            {
                uidBufferPin = GCHandle.Alloc(aUID, GCHandleType.Pinned);
                uidBuffer = uidBufferPin.AddrOfPinnedObject();
                sizeOfUID = (uint)aUID.Length;
            }

            // aMemoryBank goes as its int value, for example 1 for MB_EPC or 2 for MB_TID. aOffset
            // and aByteCount are forwarded without any check against the bank size or the UID
            // length.
            ErrorCode err = LowLevelAPI.UHFGetMemoryBankData(aBlocking, aMemoryBank, aOffset, aByteCount, dataDelegate, aParam, aSequenceNumber, pNativeEvent, eventDelegate, uidBuffer, sizeOfUID);

            // Released only after the native call has returned, for the same reason as in
            // GetTagID.
            if (uidBufferPin.IsAllocated)
            {
                uidBufferPin.Free();
            }

            return err;
        }

        /// <summary>
        /// Gets the Tags In Field
        /// </summary>
        /// <param name="aBlocking">Blocking or non-blocking</param>
        /// <param name="aDataCallback">Handler for data available event.</param>
        /// <param name="aParam">Pointer to user data that will be made avaialble to the user during the operation-complete "callback".</param>
        /// <param name="aSequenceNumber">Sequence number to identify it's own action</param>
        /// <param name="aEvent">Event to be triggered when finished.</param>
        /// <param name="aEventCallback">Handler for EOF event.</param>
        public static ErrorCode GetTagsInField(bool aBlocking, LowLevel.DataDelegate aDataCallback, IntPtr aParam, int aSequenceNumber, WaitHandle aEvent, LowLevel.EventDelegate aEventCallback)
        {
            // Converts the delegates and wait handle as GetEPC does, and takes no UID because the
            // whole field is queried.
            MulticastDelegate dataDelegate = null;
            MulticastDelegate eventDelegate = null;
            if (aDataCallback != null)
            {
                dataDelegate = aDataCallback;
            }
            if (aEventCallback != null)
            {
                eventDelegate = aEventCallback;
            }

            IntPtr pNativeEvent = IntPtr.Zero;
            if (aEvent != null)
            {
                pNativeEvent = aEvent.SafeWaitHandle.DangerousGetHandle();
            }

            // The same lifetime rule for the delegates and wait handle as in GetEPC applies here.
            return LowLevelAPI.UHFGetTagsInField(aBlocking, dataDelegate, aParam, aSequenceNumber, pNativeEvent, eventDelegate);
        }

        /// <summary>
        /// Gets the Tag Memory from Map
        /// </summary>
        /// <param name="aBlocking">Blocking or non-blocking</param>
        /// <param name="aUID">The id of the tag to find</param>
        /// <param name="aDataCallback">Handler for data available event.</param>
        /// <param name="aParam">Pointer to user data that will be made avaialble to the user during the operation-complete "callback".</param>
        /// <param name="aSequenceNumber">Sequence number to identify it's own action</param>
        /// <param name="aEvent">Event to be triggered when finished.</param>
        /// <param name="aEventCallback">Handler for EOF event.</param>
        public static ErrorCode GetTagMemoryFromMap(bool aBlocking, byte[] aUID, LowLevel.DataDelegate aDataCallback, IntPtr aParam, int aSequenceNumber, WaitHandle aEvent, LowLevel.EventDelegate aEventCallback)
        {
            // Conversion follows GetTagID, but the UID is the second parameter of the managed
            // method.
            MulticastDelegate dataDelegate = null;
            MulticastDelegate eventDelegate = null;
            if (aDataCallback != null)
            {
                dataDelegate = aDataCallback;
            }
            if (aEventCallback != null)
            {
                eventDelegate = aEventCallback;
            }

            IntPtr pNativeEvent = IntPtr.Zero;
            if (aEvent != null)
            {
                pNativeEvent = aEvent.SafeWaitHandle.DangerousGetHandle();
            }

            IntPtr uidBuffer = IntPtr.Zero;
            uint sizeOfUID = 0;
            GCHandle uidBufferPin = new GCHandle();
            if (aUID != null && aUID.Length > 0)
            {
                uidBufferPin = GCHandle.Alloc(aUID, GCHandleType.Pinned);
                uidBuffer = uidBufferPin.AddrOfPinnedObject();
                sizeOfUID = (uint)aUID.Length;
            }

            // In this native call the UID address and size come before the delegates, unlike
            // UHFGetTagID, where they come last.
            ErrorCode err = LowLevelAPI.UHFGetMemoryFromMap(aBlocking, uidBuffer, sizeOfUID, dataDelegate, aParam, aSequenceNumber, pNativeEvent, eventDelegate);

            // The pinned UID is freed once the call returns, whatever error code came back.
            if (uidBufferPin.IsAllocated)
            {
                uidBufferPin.Free();
            }

            return err;
        }
        #endregion
    }
}
