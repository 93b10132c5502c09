/*
 * Drives a USB video-class camera from Android. It picks a streaming endpoint, negotiates a format
 * with UVC probe/commit control requests, and reads the stream on a background thread. Bulk
 * endpoints are read with UsbDeviceConnection.BulkTransfer. Isochronous endpoints are read by
 * building usbdevfs URBs in unmanaged memory and submitting and reaping them with raw ioctl calls,
 * after first probing which packet size and count the kernel accepts. Every payload goes through
 * ProcessTransfer, which assembles frames in a shared MemoryStream and decodes them as JPEG or
 * YUY2 into Bitmaps raised through OnNewFrame. Call Open before StartStreaming, and StopStreaming
 * or Dispose to end the read thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Android.Graphics;
using Android.Hardware.Usb;
using Android.Util;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets
{
    using Log = global::Android.Util.Log;
    /// <summary>
    /// UVC camera implementation using bulk or isochronous USB transfers.
    /// Handles UVC negotiation, frame assembly, and YUY2/MJPEG decoding.
    /// P/Invoke ioctl for isochronous transfers.
    /// </summary>
    public sealed class UvcCamera : IDisposable
    {
        // UVC video class constants
        internal const int ClassVideo = 14;
        const int SubclassControl = 1;
        const int SubclassStreaming = 2;

        // UVC request types/values
        const int UvcSetCur = 0x01, UvcGetCur = 0x81;
        const int VsProbeControl = 1, VsCommitControl = 2;
        /// <summary>
        /// 0x21 and 0xA1 are the standard bmRequestType values for class requests to an interface,
        /// host-to-device and device-to-host respectively.
        /// </summary>
        const UsbAddressing ReqTypeSet = (UsbAddressing)(0x21);
        const UsbAddressing ReqTypeGet = (UsbAddressing)(0xA1);

        // Transfer configuration
        const int ProbeSize = 26;
        /// <summary>
        /// URB type 0 marks an isochronous URB, and the ISO_ASAP flag asks the kernel to schedule
        /// it as soon as possible rather than at a given frame number.
        /// </summary>
        const byte URB_TYPE_ISO = 0;
        const uint USBDEVFS_URB_ISO_ASAP = 0x02;

        // URB layout offsets
        const int OffFlags = 8;
        /// <summary>
        /// Each iso packet descriptor after the fixed URB header takes 12 bytes: requested length
        /// at +0, actual length at +4 and status at +8, the offsets ProcessReapedUrb reads. The
        /// same value also bounds the UVC header length in IsValidUvcHeader.
        /// </summary>
        const int IsoDescSize = 12;

        readonly UsbDevice device;
        readonly UsbManager usbManager;
        /// <summary>
        /// Null until Open succeeds and again after CloseConnection. The read loops dereference it
        /// without checks, so streaming must start only after a successful Open.
        /// </summary>
        UsbDeviceConnection? connection;
        UsbInterface? controlIface;
        UsbInterface? zeroAltIface;   // Alt 0 (no endpoints, for SetInterface cleanup)
        UsbInterface? streamingIface; // The iso interface (has endpoints)
        /// <summary>
        /// The IN endpoint FindInterfaces picked: the first bulk IN endpoint found, or else the
        /// isochronous IN endpoint with the largest reported MaxPacketSize.
        /// </summary>
        UsbEndpoint? dataIn;
        bool isIsochronous;
        Thread? readThread;
        /// <summary>
        /// Written by the caller's thread in StartStreaming, StopStreaming and Dispose and polled
        /// by the read thread, hence volatile. Clearing it is the only way the loops are asked to
        /// end.
        /// </summary>
        volatile bool running;

        // ── Diagnostic counters ─────────────────────────────────────
        int transferCount;
        /// <summary>
        /// Updated only on the read thread and reported through OnStatus. transferCount counts bulk
        /// reads in bulk mode but reaped URBs in isochronous mode.
        /// </summary>
        int frameCount;
        long totalBytes;
        int validHeaderCount;
        int rawScanCount;
        /// <summary>
        /// Id of the last VideoStreaming interface entry seen, used as wIndex for probe/commit; -1
        /// means none was seen.
        /// </summary>
        int streamingIfaceNum = -1;
        int usedPktSize;
        /// <summary>
        /// Set by NegotiateMjpeg and shown only in diagnostics; decoding does not consult it and
        /// tries JPEG first for every frame.
        /// </summary>
        bool isMjpeg;
        /// <summary>
        /// Collects hex previews of the first three assembled frames for the 50-transfer
        /// diagnostic.
        /// </summary>
        string firstFrameInfo = "";

        // ── Frame decoding state ────────────────────────────────────
        byte scanPrev;
        /// <summary>
        /// scanPrev carries over between ScanRawMjpeg calls, so an FF D8 or FF D9 marker split
        /// across two packets is still found. The detected size stays fixed once set, and
        /// StartStreaming does not reset either.
        /// </summary>
        int detectedWidth;
        int detectedHeight;
        /// <summary>
        /// Counts every assembled frame passed to TryDecodeFrame, including ones too short to
        /// decode. It gates the early frame logging and the YUY2 status messages.
        /// </summary>
        int decodeAttempts;

        /// <summary>
        /// During streaming all three events are raised from the UvcRead background thread, and
        /// during Open from the caller's thread. Handlers that touch UI must marshal themselves.
        /// </summary>
        public event Action<Bitmap>? OnNewFrame;
        public event Action<string>? OnError;
        public event Action<string>? OnStatus;

        /// <summary>
        /// ioctl is called directly on the file descriptor of the Android connection. SetLastError
        /// lets Marshal.GetLastWin32Error return the errno that the loops check for EINTR (4).
        /// </summary>
        [DllImport("libc", EntryPoint = "ioctl", SetLastError = true)]
        static extern int ioctl(int fd, uint request, IntPtr arg);

        // Build ioctl parameters using kernel's _IO, _IOR, _IOW macros.
        static uint IOR(int nr, int size) => (uint)(0x80000000 | (size << 16) | (0x55 << 8) | nr);
        /// <summary>
        /// Request codes are built from direction bits at the top, the argument size shifted left
        /// by 16, the fixed type byte 0x55 in bits 8–15 and the number in the low byte. For
        /// example, IOR(10, 56) ORs 0x80000000, 56 &lt;&lt; 16, 0x5500 and 10.
        /// </summary>
        static uint IOW(int nr, int size) => (uint)(0x40000000 | (size << 16) | (0x55 << 8) | nr);
        static uint IO(int nr) => (uint)(0x55 << 8 | nr);

        // Size of struct usbdevfs_urb without iso packet descriptors
        static int UrbFixedSize => IntPtr.Size == 8 ? 56 : 44;

        // usbdevfs ioctl request codes
        static uint USBDEVFS_SUBMITURB => IOR(10, UrbFixedSize);
        /// <summary>
        /// The codes embed sizes, so they depend on pointer size: the REAP codes carry a
        /// pointer-sized argument, and SUBMITURB carries the fixed URB size (56 bytes on 64-bit, 44
        /// on 32-bit).
        /// </summary>
        static uint USBDEVFS_REAPURB => IOW(12, IntPtr.Size);
        static uint USBDEVFS_REAPURBNDELAY => IOW(13, IntPtr.Size);
        static uint USBDEVFS_DISCARDURB => IO(11);

        // URB field offsets differ slightly between 32/64-bit
        static int OffBuffer => IntPtr.Size == 8 ? 16 : 12;
        /// <summary>
        /// The buffer pointer field widens on 64-bit, which shifts the length and packet-count
        /// fields after it.
        /// </summary>
        static int OffBufferLength => IntPtr.Size == 8 ? 24 : 16;
        static int OffNumPackets => IntPtr.Size == 8 ? 36 : 28;

        // Multi-URB pipeline: keep multiple iso packets in flight simultaneously
        const int NumUrbs = 4;      // Pipeline depth
        /// <summary>
        /// With NumUrbs URBs of PktsPerUrb packets each, up to 4 × 32 = 128 packets can be queued
        /// at once. ProbeIsoPacketSize may change the per-URB count but never NumUrbs.
        /// </summary>
        const int PktsPerUrb = 32;  // Packets per URB

        /// <summary>
        /// Only stores the device and manager; nothing touches USB until Open.
        /// </summary>
        public UvcCamera(UsbDevice device, UsbManager usbManager)
        {
            this.device = device;
            this.usbManager = usbManager;
        }

        /// <summary>
        /// Returns false and raises OnError when no streaming endpoint exists, the device cannot be
        /// opened or the interface cannot be claimed. Exceptions are caught and reported the same
        /// way.
        /// </summary>
        public bool Open()
        {
            try
            {
                // FindInterfaces works from descriptors alone, so it runs before the device is
                // opened.
                FindInterfaces();

                if (streamingIface == null || dataIn == null)
                {
                    OnError?.Invoke("No VideoStreaming endpoint found.\n" + GetDiagnostics());
                    return false;
                }

                OnStatus?.Invoke($"Endpoint: iso={isIsochronous} maxPkt={dataIn!.MaxPacketSize}");

                connection = usbManager.OpenDevice(device);
                if (connection == null)
                {
                    OnError?.Invoke("Could not open USB device.");
                    return false;
                }

                // The result of the control-interface claim is not checked; only the streaming
                // claim below decides success.
                if (controlIface != null)
                    connection.ClaimInterface(controlIface, true);

                // Claim Alt 0 interface (no endpoints) for SetInterface cleanup
                var zerIface = zeroAltIface ?? streamingIface;
                // When no endpoint-less alternate setting exists, the streaming interface entry
                // itself is claimed. Passing force = true detaches any kernel driver bound to it.
                if (!connection.ClaimInterface(zerIface, true))
                {
                    OnError?.Invoke("Could not claim streaming interface.");
                    return false;
                }

                // Negotiate FIRST (SET_CUR probe/commit on Alt 0).
                try { NegotiateMjpeg(); }
                catch (Exception ex) { OnStatus?.Invoke("Negotiate non-fatal: " + ex.Message); }

                // Switch to active streaming mode (Alt 1+).
                if (isIsochronous && streamingIface != zeroAltIface)
                {
                    // Probe/commit has already run while alternate setting 0 is active; only now
                    // is the isochronous alternate setting selected. Bulk streams skip this step,
                    // and a failure is only reported as status, so Open still returns true.
                    try { connection.SetInterface(streamingIface); }
                    catch (Exception ex) { OnStatus?.Invoke("SetInterface non-fatal: " + ex.Message); }
                }

                return true;
            }
            catch (Exception ex)
            {
                OnError?.Invoke($"Open failed: {ex.GetType().Name}: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Walks every interface entry; on Android each alternate setting appears as its own
        /// UsbInterface. VideoControl entries set controlIface, streaming entries without endpoints
        /// become zeroAltIface, and streaming entries with endpoints are checked for bulk first,
        /// then iso.
        /// </summary>
        void FindInterfaces()
        {
            UsbInterface? bestIsoIface = null;
            UsbEndpoint? bestIsoEp = null;
            int bestPktSize = 0;

            for (int i = 0; i < device!.InterfaceCount; i++)
            {
                var iface = device.GetInterface(i);
                var cls = (int)iface.InterfaceClass;
                var sub = (int)iface.InterfaceSubclass;

                if (cls == ClassVideo && sub == SubclassControl)
                {
                    controlIface = iface;
                }
                else if (cls == ClassVideo && sub == SubclassStreaming)
                {
                    streamingIfaceNum = iface.Id;

                    if (iface.EndpointCount == 0)
                    {
                        zeroAltIface = iface;
                        continue;
                    }

                    // The first bulk IN endpoint wins and returns at once. Later entries,
                    // including any later control interface, are not examined, and iso candidates
                    // are dropped.
                    if (TrySelectBulkEndpoint(iface))
                        return;
                    ScanIsoEndpoints(iface, ref bestIsoIface, ref bestIsoEp, ref bestPktSize);
                }
            }

            // Iso is used only when no bulk endpoint was found. If neither was found,
            // streamingIface and dataIn stay null and Open fails.
            if (bestIsoIface != null)
            {
                streamingIface = bestIsoIface;
                dataIn = bestIsoEp;
                isIsochronous = true;
            }
        }

        /// <summary>
        /// Sets streamingIface, dataIn and isIsochronous directly on the first bulk IN endpoint and
        /// reports whether one was found.
        /// </summary>
        bool TrySelectBulkEndpoint(UsbInterface iface)
        {
            for (int e = 0; e < iface.EndpointCount; e++)
            {
                var ep = iface.GetEndpoint(e);
                if (ep!.Direction == UsbAddressing.In && ep.Type == UsbAddressing.XferBulk)
                {
                    streamingIface = iface;
                    dataIn = ep;
                    isIsochronous = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares MaxPacketSize as reported, multiplier bits included. An endpoint reporting
        /// 0x1400 (5120) therefore beats one reporting 1024, though ComputeIsoPacketSize turns them
        /// into 3072 and 1024. Ties keep the earlier entry.
        /// </summary>
        static void ScanIsoEndpoints(UsbInterface iface,
            ref UsbInterface? bestIsoIface, ref UsbEndpoint? bestIsoEp, ref int bestPktSize)
        {
            for (int e = 0; e < iface.EndpointCount; e++)
            {
                var ep = iface.GetEndpoint(e);
                if (ep!.Direction != UsbAddressing.In) continue;
                // Keep the isochronous IN endpoint with the largest packet size
                bool isIso = ep.Type == UsbAddressing.XferIsoc;
                if (isIso && ep.MaxPacketSize > bestPktSize)
                {
                    bestIsoIface = iface;
                    bestIsoEp = ep;
                    bestPktSize = ep.MaxPacketSize;
                }
            }
        }

        /// <summary>Negotiate MJPEG format with camera via UVC SET_CUR.</summary>
        void NegotiateMjpeg()
        {
            // Uses the streaming interface number seen during the scan, falling back to the chosen
            // interface's Id. It is passed as wIndex in every control request.
            var ifaceNum = streamingIfaceNum >= 0 ? streamingIfaceNum : streamingIface!.Id;

            // Try formats in order: MJPEG (2), uncompressed (1), H.264 (3)
            foreach (int desiredFmt in new[] { 2, 1, 3 })
            {
                // The probe asks for bmHint 1, the given format index, frame index 1 and a 15 fps
                // interval; all other fields start at zero.
                var probe = new byte[ProbeSize];
                probe[0] = 0x01; probe[1] = 0x00;
                probe[2] = (byte)desiredFmt;
                probe[3] = 0x01;
                // dwFrameInterval = 15 FPS (666666 × 100ns)
                uint iv = 666666; probe[4] = (byte)iv; probe[5] = (byte)(iv >> 8); probe[6] = (byte)(iv >> 16); probe[7] = (byte)(iv >> 24);

                // SET_CUR sends the probe, and GET_CUR reads the device's answer back into the
                // same array, so sel and max reflect what the device returned. wValue carries the
                // control selector in its high byte, and each request has a 2 s timeout.
                int setR = connection!.ControlTransfer(ReqTypeSet, UvcSetCur, (VsProbeControl << 8) | 0, ifaceNum, probe, ProbeSize, 2000);
                int getR = connection!.ControlTransfer(ReqTypeGet, UvcGetCur, (VsProbeControl << 8) | 0, ifaceNum, probe, ProbeSize, 2000);

                // UVC spec layout:
                // [0-1]bmHint [2]bFormatIndex [3]bFrameIndex
                // [4-7]dwFrameInterval [8-9]wKeyFrameRate [10-11]wPFrameRate
                // [12-13]wCompQuality [14-15]wCompWindowSize [16-17]wDelay
                // [18-21]dwMaxVideoFrameSize [22-25]dwMaxPayloadTransferSize
                int sel = probe[2];
                // dwMaxVideoFrameSize is read little-endian from bytes 18–21, only for the log.
                int max = (probe[18] | (probe[19] << 8) | (probe[20] << 16) | (probe[21] << 24));

                negotiateLog += $"fmt{desiredFmt}:r1={setR},r2={getR},sel={sel},max={max} ";

                // A format is accepted when both transfers return a non-negative count and the
                // device reports a non-zero format index. The commit then sends the
                // device-returned probe back unchanged, and its result is only logged.
                if (setR >= 0 && getR >= 0 && sel != 0)
                {
                    int r2 = connection!.ControlTransfer(ReqTypeSet, UvcSetCur, (VsCommitControl << 8) | 0, ifaceNum, probe, ProbeSize, 2000);
                    // Because sel is non-zero here, isMjpeg is true whenever format 2 was
                    // requested or selected.
                    isMjpeg = (sel == 2) || (desiredFmt == 2 && sel != 0);
                    negotiateLog += $"COMMIT={r2} mjpeg={isMjpeg}";
                    OnStatus?.Invoke("Negotiate: " + negotiateLog);
                    return;
                }
            }

            // All formats failed
            OnStatus?.Invoke("Negotiate: all failed. " + negotiateLog);
        }

        /// <summary>
        /// Gains one entry per tried format and is never cleared, so a second Open appends to the
        /// earlier text.
        /// </summary>
        string negotiateLog = "";

        /// <summary>
        /// Resets only the transfer, frame and byte counters; header, scan and decode counters,
        /// scanPrev and the detected YUY2 size carry over. Each call starts a new thread and
        /// replaces readThread, so calls must be paired with StopStreaming.
        /// </summary>
        public void StartStreaming()
        {
            running = true;
            transferCount = 0;
            frameCount = 0;
            totalBytes = 0;
            string mode = isIsochronous ? "isochronous" : "bulk";
            OnStatus?.Invoke("StartStreaming: mode=" + mode);

            // The loop is chosen once from isIsochronous. The background flag keeps the thread
            // from holding the process open.
            readThread = new Thread(isIsochronous ? ReadLoopIso : (ThreadStart)ReadLoopBulk)
            { IsBackground = true, Name = "UvcRead" };
            readThread.Start();
        }

        public void StopStreaming()
        {
            OnStatus?.Invoke($"StopStreaming: frames={frameCount}, transfers={transferCount}, bytes={totalBytes}");
            running = false;
            // Waits at most one second. The iso loop only notices the cleared flag after its
            // current REAPURB returns, and the bulk loop after its current 1 s transfer, so the
            // thread may outlive this call.
            readThread?.Join(1000);
            readThread = null;
        }

        /// <summary>
        /// Treats each bulk read of up to 16 KiB as one UVC payload with its own header. A zero or
        /// negative length, such as a timeout, is ignored, and the loop re-checks running.
        /// </summary>
        void ReadLoopBulk()
        {
            var buf = new byte[16384];
            using var frameData = new MemoryStream(512000);
            // -1 means no frame ID has been seen yet, so the first packet never triggers a FID
            // flush.
            int lastFid = -1;

            try
            {
                while (running)
                {
                    int len;
                    try { len = connection!.BulkTransfer(dataIn, buf, buf.Length, 1000); }
                    catch (Exception ex) { OnError?.Invoke("Bulk read error: " + ex.Message); break; }
                    if (len > 0)
                    {
                        transferCount++;
                        totalBytes += len;
                        ProcessTransfer(buf, len, frameData, ref lastFid);
                        ReportDiagnosticsIfNeeded();
                    }
                }
            }
            catch (Exception ex) { OnError?.Invoke("Bulk loop crash: " + ex.GetType().Name + ": " + ex.Message); }
        }

        /// <summary>
        /// Decodes wMaxPacketSize: the low 11 bits are the packet size and bits 11–12 give extra
        /// transactions per microframe. For 0x1400 (5120): chunk = 1024, mult = 2 + 1 = 3, size
        /// 3072.
        /// </summary>
        static int ComputeIsoPacketSize(int androidMaxPkt)
        {
            int chunk = androidMaxPkt & 0x07FF;
            int mult = ((androidMaxPkt >> 11) & 0x03) + 1;
            return chunk * mult;
        }

        void ReadLoopIso()
        {
            // Raw ioctl calls use the connection's file descriptor, so the connection must stay
            // open while this loop runs.
            int fd = connection!.FileDescriptor;
            int rawMaxPkt = dataIn!.MaxPacketSize;
            // A non-positive reported size falls back to 1024 before the candidate sizes are
            // derived.
            if (rawMaxPkt <= 0) rawMaxPkt = 1024;

            int epAddr = (int)dataIn!.Address;
            int urbFixed = UrbFixedSize;

            // Receives the address of each reaped URB and is shared by probing, streaming and
            // cleanup. It is freed here only on the early-failure path; otherwise FreeIsoResources
            // frees it.
            IntPtr reapPtr = Marshal.AllocHGlobal(IntPtr.Size);
            var config = ProbeIsoPacketSize(fd, epAddr, urbFixed, rawMaxPkt, reapPtr);

            if (config.MaxPkt == 0)
            {
                OnError?.Invoke("All iso packet sizes failed.");
                Marshal.FreeHGlobal(reapPtr);
                return;
            }

            // Allocate URB pipeline with the selected packet size
            nint[] urbPtrs = new nint[NumUrbs];
            // One URB block and one data buffer per pipeline slot, sized from the probed
            // configuration; slot i always pairs urbPtrs[i] with dataPtrs[i].
            nint[] dataPtrs = new nint[NumUrbs];
            for (int i = 0; i < NumUrbs; i++)
            {
                urbPtrs[i] = Marshal.AllocHGlobal(config.UrbTotal);
                dataPtrs[i] = Marshal.AllocHGlobal(config.DataSize);
            }

            try
            {
                RunIsoStreamingLoop(config, urbPtrs, dataPtrs, reapPtr);
            }
            catch (Exception ex)
            {
                OnError?.Invoke("Iso error: " + ex.GetType().Name + ": " + ex.Message);
            }
            finally
            {
                // Runs even after an exception, discarding and reaping in-flight URBs before their
                // memory is released.
                FreeIsoResources(config.Fd, urbPtrs, dataPtrs, reapPtr);
            }
        }

        /// <summary>
        /// Tries packet sizes in candidate order, skipping zero and duplicate values. For each size
        /// it tries packet counts until the kernel accepts one test URB. For raw 5120 the
        /// candidates 3072, 1024, 3072, 1024, 512 reduce to 3072, 1024, 512. If nothing succeeds,
        /// MaxPkt stays 0 and the caller gives up.
        /// </summary>
        private IsoStreamConfig ProbeIsoPacketSize(int fd, int epAddr, int urbFixed, int rawMaxPkt, nint reapPtr)
        {
            int[] sizeCandidates =
            [
                ComputeIsoPacketSize(rawMaxPkt),
                rawMaxPkt & 0x07FF,
                3072, 1024, 512,
            ];

            int selectedMaxPkt = 0;
            int packetsPerUrb = PktsPerUrb;

            foreach (int trySize in sizeCandidates.Where(s => s > 0).Distinct())
            {
                // Sizes above 1024 start with small counts, 8 then 16, before 32 and 64; smaller
                // sizes are tried only with 32 packets.
                int[] testCounts = trySize > 1024
                    ? [8, 16, PktsPerUrb, 64, PktsPerUrb]
                    : [PktsPerUrb];

                foreach (int tryPktCount in testCounts)
                {
                    if (TrySubmitTestUrb(fd, epAddr, urbFixed, trySize, tryPktCount, reapPtr))
                    {
                        selectedMaxPkt = trySize;
                        packetsPerUrb = tryPktCount;
                        usedPktSize = selectedMaxPkt;
                        OnStatus?.Invoke($"Iso OK pktSize={selectedMaxPkt} pktsPerUrb={tryPktCount} (raw={rawMaxPkt})");
                        // Once a count works, larger counts later in the same list are tried, and
                        // the returned count replaces the one used for the pipeline.
                        packetsPerUrb = TryScaleUpPktsPerUrb(fd, epAddr, urbFixed, trySize, tryPktCount, testCounts, reapPtr);
                        break;
                    }
                    int err = Marshal.GetLastWin32Error();
                    // Each rejected size and count pair is reported with the errno of its failed
                    // submit.
                    OnStatus?.Invoke($"pktSize={trySize} pkts={tryPktCount} errno={err}");
                }
                if (selectedMaxPkt > 0) break;
            }

            // For 3072-byte packets at 32 per URB on 64-bit, this gives 56 + 32 × 12 = 440 header
            // bytes and 98304 data bytes.
            return new IsoStreamConfig
            {
                Fd = fd,
                EpAddr = epAddr,
                UrbFixed = urbFixed,
                MaxPkt = selectedMaxPkt,
                PacketsPerUrb = packetsPerUrb,
                UrbTotal = urbFixed + packetsPerUrb * IsoDescSize,
                DataSize = selectedMaxPkt * packetsPerUrb,
            };
        }

        /// <summary>
        /// Submits one URB with the given size and count and, if the kernel accepts it, blocks on
        /// REAPURB until a URB completes. Only the submit's acceptance decides the result; the
        /// transfer's packet statuses are not checked.
        /// </summary>
        private bool TrySubmitTestUrb(int fd, int epAddr, int urbFixed, int trySize, int testPktCount, nint reapPtr)
        {
            int urbTotal = urbFixed + testPktCount * IsoDescSize;
            int dataSize = trySize * testPktCount;
            nint urbPtr = Marshal.AllocHGlobal(urbTotal);
            nint dataPtr = Marshal.AllocHGlobal(dataSize);

            try
            {
                var testConfig = new IsoStreamConfig
                {
                    Fd = fd, EpAddr = epAddr, UrbFixed = urbFixed,
                    MaxPkt = trySize, PacketsPerUrb = testPktCount,
                    UrbTotal = urbTotal, DataSize = dataSize,
                };
                WriteUrbHeader(urbPtr, dataPtr, testConfig);

                int ret = ioctl(fd, USBDEVFS_SUBMITURB, urbPtr);
                if (ret == 0)
                {
                    int reapRet;
                    do
                    {
                        // REAPURB is retried while a signal interrupts it (EINTR).
                        reapRet = ioctl(fd, USBDEVFS_REAPURB, reapPtr);
                    } while (reapRet < 0 && Marshal.GetLastWin32Error() == 4 /* EINTR */);
                    if (reapRet < 0)
                    {
                        OnStatus?.Invoke($"Test REAPURB failed errno={Marshal.GetLastWin32Error()}");
                        // The kernel may still own the URB, so its memory is left allocated.
                        urbPtr = IntPtr.Zero;
                        dataPtr = IntPtr.Zero;
                    }
                    // Success is reported even when the reap failed, because the kernel accepted
                    // the submit.
                    return true;
                }
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(urbPtr);
                Marshal.FreeHGlobal(dataPtr);
            }
        }

        /// <summary>
        /// Walks the count list in order, skipping counts not above the base, and submits a test
        /// URB for each. result becomes the last count whose submit succeeded, and the walk stops
        /// at the first rejected submit. With base 8 and list 8, 16, 32, 64, 32, all succeeding
        /// gives 16, 32, 64, then 32.
        /// </summary>
        private int TryScaleUpPktsPerUrb(int fd, int epAddr, int urbFixed, int trySize, int basePktCount, int[] tryPktCounts, nint reapPtr)
        {
            int result = basePktCount;
            foreach (int tryPktCount in tryPktCounts)
            {
                if (tryPktCount <= basePktCount) continue;
                int urbTotal = urbFixed + tryPktCount * IsoDescSize;
                int dataSize = trySize * tryPktCount;
                nint urbPtr = Marshal.AllocHGlobal(urbTotal);
                nint dataPtr = Marshal.AllocHGlobal(dataSize);
                var config = new IsoStreamConfig
                {
                    Fd = fd, EpAddr = epAddr, UrbFixed = urbFixed,
                    MaxPkt = trySize, PacketsPerUrb = tryPktCount,
                    UrbTotal = urbTotal, DataSize = dataSize,
                };
                WriteUrbHeader(urbPtr, dataPtr, config);
                int ret = ioctl(fd, USBDEVFS_SUBMITURB, urbPtr);
                if (ret == 0)
                {
                    int reapRet;
                    do
                    {
                        reapRet = ioctl(fd, USBDEVFS_REAPURB, reapPtr);
                    } while (reapRet < 0 && Marshal.GetLastWin32Error() == 4 /* EINTR */);
                    if (reapRet < 0)
                    {
                        OnStatus?.Invoke($"Scale-up REAPURB failed errno={Marshal.GetLastWin32Error()}");
                        // The kernel may still own the URB, so its memory is left allocated.
                        urbPtr = IntPtr.Zero;
                        dataPtr = IntPtr.Zero;
                    }
                    result = tryPktCount;
                    OnStatus?.Invoke($"Iso scaled up pktsPerUrb={tryPktCount}");
                }
                Marshal.FreeHGlobal(urbPtr);
                Marshal.FreeHGlobal(dataPtr);
                // After a successful submit, the URB is freed only if it was reaped; on failure the
                // kernel never took it.
                if (ret != 0) break;
            }
            return result;
        }

        /// <summary>
        /// Zeroes the whole URB block, then fills in type, endpoint, ASAP flag, buffer pointer,
        /// total length and packet count. It sets every descriptor's requested length to MaxPkt, so
        /// packet p's data lands at dataPtr + p × MaxPkt.
        /// </summary>
        private static void WriteUrbHeader(nint urb, nint dataPtr, IsoStreamConfig config)
        {
            var initBuf = new byte[config.UrbTotal];
            Marshal.Copy(initBuf, 0, urb, config.UrbTotal);
            Marshal.WriteByte(urb, 0, URB_TYPE_ISO);
            Marshal.WriteByte(urb, 1, (byte)config.EpAddr);
            Marshal.WriteInt32(urb, OffFlags, (int)USBDEVFS_URB_ISO_ASAP);
            Marshal.WriteIntPtr(urb, OffBuffer, dataPtr);
            Marshal.WriteInt32(urb, OffBufferLength, config.DataSize);
            Marshal.WriteInt32(urb, OffNumPackets, config.PacketsPerUrb);
            for (int p = 0; p < config.PacketsPerUrb; p++)
                Marshal.WriteInt32(urb, config.UrbFixed + (p * IsoDescSize), config.MaxPkt);
        }

        /// <summary>
        /// Keeps up to NumUrbs URBs queued. Each blocking reap returns one completed URB, whose
        /// packets are parsed before it is resubmitted in the same slot.
        /// </summary>
        private void RunIsoStreamingLoop(IsoStreamConfig config, nint[] urbPtrs, nint[] dataPtrs, nint reapPtr)
        {
            using var frameData = new MemoryStream(1000000);
            int lastFid = -1;

            // Submit all URBs
            int activeUrbs = SubmitInitialUrbs(config, urbPtrs, dataPtrs);
            // Submission stops at the first failure, so the pipeline may run with fewer than
            // NumUrbs URBs; with none at all, streaming ends.
            if (activeUrbs == 0)
            {
                OnError?.Invoke("Could not submit any URBs (ENOMEM); try reconnecting the camera.");
                return;
            }

            OnStatus?.Invoke($"Streaming: {activeUrbs} URBs x {config.PacketsPerUrb}pkts x {config.MaxPkt}B " +
                             $"({activeUrbs * config.PacketsPerUrb * config.MaxPkt / 1024}KB in flight)");

            while (running)
            {
                int reapRet;
                int spinCount = 0;
                do
                {
                    // Allows up to 100 EINTR retries per reap. Any other error, or running out of
                    // retries, ends the loop below.
                    reapRet = ioctl(config.Fd, USBDEVFS_REAPURB, reapPtr);
                    spinCount++;
                } while (reapRet < 0 && Marshal.GetLastWin32Error() == 4 /* EINTR */ && spinCount < 100);

                // Checked after the reap, so a stop request during a blocking reap exits without
                // processing the completed URB.
                if (!running) break;
                if (reapRet < 0)
                {
                    OnError?.Invoke($"REAPURB errno={Marshal.GetLastWin32Error()}");
                    break;
                }

                nint reapedUrb = Marshal.ReadIntPtr(reapPtr);
                // A reaped address not in urbPtrs is counted as a transfer but neither parsed nor
                // resubmitted.
                int reapedIdx = FindReapedUrbIndex(urbPtrs, reapedUrb);
                transferCount++;

                if (reapedIdx >= 0)
                {
                    ProcessReapedUrb(reapedUrb, reapedIdx, dataPtrs, config, frameData, ref lastFid);
                    activeUrbs = ResubmitUrb(config, urbPtrs, dataPtrs, reapedIdx, activeUrbs);
                }

                ReportDiagnosticsIfNeeded();
            }
        }

        /// <summary>
        /// URBs are submitted in slot order. Slots after the first failure stay allocated but
        /// unsubmitted, and FreeIsoResources still issues DISCARDURB for every slot.
        /// </summary>
        private int SubmitInitialUrbs(IsoStreamConfig config, nint[] urbPtrs, nint[] dataPtrs)
        {
            int activeUrbs = 0;
            for (int i = 0; i < NumUrbs; i++)
            {
                int ret = FillAndSubmitUrb(urbPtrs[i], dataPtrs[i], config);
                if (ret == 0)
                {
                    activeUrbs++;
                }
                else
                {
                    if (OnStatus != null)
                        OnStatus($"Initial URB {i} failed errno={Marshal.GetLastWin32Error()}; using {activeUrbs} URBs");
                    break;
                }
            }
            return activeUrbs;
        }

        private static int FindReapedUrbIndex(nint[] urbPtrs, nint reapedUrb)
        {
            for (int i = 0; i < urbPtrs.Length; i++)
                if (urbPtrs[i] == reapedUrb) return i;
            return -1;
        }

        /// <summary>
        /// Each isochronous packet carries its own UVC header, so packets are copied out one at a
        /// time and passed to ProcessTransfer separately. Packets with a non-zero status or no data
        /// are skipped. Data is read at the fixed stride MaxPkt, not packed by actual length.
        /// </summary>
        private void ProcessReapedUrb(nint reapedUrb, int reapedIdx, nint[] dataPtrs,
            IsoStreamConfig config, MemoryStream frameData, ref int lastFid)
        {
            for (int p = 0; p < config.PacketsPerUrb; p++)
            {
                int off = config.UrbFixed + p * IsoDescSize;
                int pktActLen = Marshal.ReadInt32(reapedUrb, off + 4);
                int pktStatus = Marshal.ReadInt32(reapedUrb, off + 8);

                if (pktStatus == 0 && pktActLen > 0)
                {
                    var pkt = new byte[pktActLen];
                    Marshal.Copy(dataPtrs[reapedIdx] + p * config.MaxPkt, pkt, 0, pktActLen);
                    totalBytes += pktActLen;
                    ProcessTransfer(pkt, pktActLen, frameData, ref lastFid);
                }
            }
        }

        /// <summary>
        /// A failed resubmit leaves that slot idle and lowers the active count. OnError fires only
        /// when the last URB is lost while still running, and the caller's loop keeps reaping.
        /// </summary>
        private int ResubmitUrb(IsoStreamConfig config, nint[] urbPtrs, nint[] dataPtrs, int reapedIdx, int activeUrbs)
        {
            int ret = FillAndSubmitUrb(urbPtrs[reapedIdx], dataPtrs[reapedIdx], config);
            if (ret < 0)
            {
                activeUrbs--;
                int err = Marshal.GetLastWin32Error();
                OnStatus?.Invoke($"SUBMITURB errno={err}, {activeUrbs} URBs remaining");
                if (activeUrbs == 0 && running)
                    OnError?.Invoke($"SUBMITURB errno={err}, streaming stopped");
            }
            return activeUrbs;
        }

        /// <summary>
        /// Cancels every slot with DISCARDURB, then blocks on REAPURB until each successfully
        /// discarded URB has come back. It then drains any remaining completions without blocking.
        /// Only URBs no longer pending are freed; memory for a URB the kernel may still own stays
        /// allocated.
        /// </summary>
        private static void FreeIsoResources(int fd, nint[] urbPtrs, nint[] dataPtrs, nint reapPtr)
        {
            bool[] pending = new bool[NumUrbs];
            int pendingCount = 0;
            for (int i = 0; i < NumUrbs; i++)
            {
                if (urbPtrs[i] != IntPtr.Zero)
                {
                    int dret = ioctl(fd, USBDEVFS_DISCARDURB, urbPtrs[i]);
                    if (dret < 0)
                    {
                        int err = Marshal.GetLastWin32Error();
                        Log.Warn("UsbCamera", $"DISCARDURB failed for URB {i}: errno={err}");
                    }
                    else
                    {
                        pending[i] = true;
                        pendingCount++;
                    }
                }
            }
            // Discarded URBs still complete and are reaped here, along with any already completed.
            while (pendingCount > 0)
            {
                // EINTR retries the reap. Any other error stops the wait, and the URBs still
                // pending stay allocated.
                if (ioctl(fd, USBDEVFS_REAPURB, reapPtr) < 0)
                {
                    if (Marshal.GetLastWin32Error() == 4 /* EINTR */) continue;
                    break;
                }
                // Completions for URBs whose discard failed are reaped here too, but they do not
                // change pendingCount.
                int idx = FindReapedUrbIndex(urbPtrs, Marshal.ReadIntPtr(reapPtr));
                if (idx >= 0 && pending[idx]) { pending[idx] = false; pendingCount--; }
            }
            // Non-blocking reaps run until the kernel reports nothing left, collecting completed
            // URBs that were not pending.
            while (ioctl(fd, USBDEVFS_REAPURBNDELAY, reapPtr) == 0 || Marshal.GetLastWin32Error() == 4) { }
            for (int i = 0; i < NumUrbs; i++)
            {
                // A URB that could not be reaped may still be owned by the kernel and stays allocated.
                if (urbPtrs[i] != IntPtr.Zero && !pending[i])
                {
                    Marshal.FreeHGlobal(urbPtrs[i]);
                    if (dataPtrs[i] != IntPtr.Zero) Marshal.FreeHGlobal(dataPtrs[i]);
                }
            }
            Marshal.FreeHGlobal(reapPtr);
        }

        /// <summary>
        /// Rebuilds the URB from scratch before every submit, because the kernel writes actual
        /// lengths and statuses into the descriptors. Returns the raw ioctl result: 0 on success,
        /// -1 with errno set on failure.
        /// </summary>
        static int FillAndSubmitUrb(nint urbPtr, nint dataPtr, IsoStreamConfig config)
        {
            // Clear
            var buf = new byte[config.UrbTotal];
            Marshal.Copy(buf, 0, urbPtr, config.UrbTotal);

            Marshal.WriteByte(urbPtr, 0 /*type*/, URB_TYPE_ISO);
            Marshal.WriteByte(urbPtr, 1 /*endpoint*/, (byte)config.EpAddr);
            Marshal.WriteInt32(urbPtr, OffFlags, (int)USBDEVFS_URB_ISO_ASAP);
            Marshal.WriteIntPtr(urbPtr, OffBuffer, dataPtr);
            Marshal.WriteInt32(urbPtr, OffBufferLength, config.DataSize);
            Marshal.WriteInt32(urbPtr, OffNumPackets, config.PacketsPerUrb);

            for (int p = 0; p < config.PacketsPerUrb; p++)
                Marshal.WriteInt32(urbPtr, config.UrbFixed + (p * IsoDescSize), config.MaxPkt);

            return ioctl(config.Fd, USBDEVFS_SUBMITURB, urbPtr);
        }

        /// <summary>
        /// Process a UVC frame transfer. Handles header parsing, frame assembly,
        /// FID toggle detection, and direct JPEG marker scanning.
        /// </summary>
        void ProcessTransfer(byte[] data, int length, MemoryStream frameData, ref int lastFid)
        {
            // Fewer than two bytes cannot hold the header-length and flags bytes, so such payloads
            // are dropped.
            if (length < 2) return;

            int headerLen = data[0];
            int bmHeaderInfo = data[1];

            // Payloads whose first bytes do not form a plausible header are treated as raw JPEG
            // data instead; both paths write into the same frameData buffer.
            if (IsValidUvcHeader(headerLen, bmHeaderInfo, length))
            {
                ProcessValidHeader(data, length, headerLen, bmHeaderInfo, frameData, ref lastFid);
            }
            else
            {
                rawScanCount++;
                ScanRawMjpeg(data, length, frameData);
            }
        }

        /// <summary>
        /// Verify the packet starts with a UVC header of at most 12 bytes
        /// whose length covers the PTS/SCR fields flagged in it.
        /// </summary>
        static bool IsValidUvcHeader(int headerLen, int bmHeaderInfo, int length)
        {
            // Flags 0x0D (FID, PTS, SCR) need at least 2 + 4 + 6 = 12 bytes, so headerLen 12
            // passes and headerLen 2 fails. The upper limit is 12, and the header may not exceed
            // the payload.
            int minHeaderLen = 2;
            if ((bmHeaderInfo & 0x04) != 0) minHeaderLen += 4; // PTS
            if ((bmHeaderInfo & 0x08) != 0) minHeaderLen += 6; // SCR
            return headerLen >= 2 && headerLen <= IsoDescSize && headerLen >= minHeaderLen && headerLen <= length;
        }

        /// <summary>
        /// Assemble frame payload from a data packet with a valid UVC header.
        /// Writes payload after header, detects FID framing, and flushes
        /// complete frames on FID toggle or EOF bit.
        /// </summary>
        void ProcessValidHeader(byte[] data, int length, int headerLen, int bmHeaderInfo,
                                MemoryStream frameData, ref int lastFid)
        {
            // Bit 0 is the frame ID, bit 1 end-of-frame and bit 6 the error flag.
            validHeaderCount++;
            int fid = bmHeaderInfo & 0x01;
            bool eof = (bmHeaderInfo & 0x02) != 0;
            bool err = (bmHeaderInfo & 0x40) != 0;

            if (err)
            {
                // An error-flagged packet discards the partial frame and leaves lastFid unchanged.
                frameData.SetLength(0);
                return;
            }

            // FID framing: first packet starts a new frame
            if (lastFid >= 0 && fid != lastFid && frameData.Length > 0)
            {
                // A toggled frame ID means a new frame began, so the data gathered under the old
                // ID is decoded before this packet's payload is added. For IDs 0, 0, 1, the third
                // packet flushes the first two payloads. If an EOF already flushed them, the
                // buffer is empty and nothing is decoded twice.
                TryDecodeFrame(frameData);
                frameData.SetLength(0);
            }
            lastFid = fid;

            // Write payload after validated header
            int payloadLen = length - headerLen;
            if (payloadLen > 0)
                frameData.Write(data, headerLen, payloadLen);

            // EOF = frame complete
            if (eof && frameData.Length > 0)
            {
                // A frame ending with EOF is decoded at once rather than waiting for the next
                // toggle.
                TryDecodeFrame(frameData);
                frameData.SetLength(0);
            }
        }

        /// <summary>
        /// Scan raw buffer for MJPEG SOI (FFD8) / EOI (FFD9) markers.
        /// Used as fallback for packets without a valid UVC header.
        /// Single-byte scan with proper frame boundary detection.
        /// </summary>
        void ScanRawMjpeg(byte[] buf, int length, MemoryStream frameData)
        {
            // Bytes are kept only after an SOI has been seen, since before that frameData is
            // empty. An SOI always restarts the frame and discards what was collected.
            for (int i = 0; i < length; i++)
            {
                byte b = buf[i];
                bool soiTrigger = scanPrev == 0xFF && b == 0xD8;
                bool eoiTrigger = scanPrev == 0xFF && b == 0xD9;

                if (soiTrigger)
                {
                    // Restart frame at SOI
                    frameData.SetLength(0);
                    // Both marker bytes are written explicitly, because the 0xFF was either never
                    // stored or was stored before the reset.
                    frameData.WriteByte(0xFF);
                    frameData.WriteByte(0xD8);
                    scanPrev = b;
                    continue;
                }

                if (frameData.Length > 0)
                    frameData.WriteByte(b);

                // The EOI byte is appended before decoding, and frames of four bytes or fewer are
                // not decoded.
                if (eoiTrigger && frameData.Length > 4)
                {
                    TryDecodeFrame(frameData);
                    frameData.SetLength(0);
                }

                scanPrev = b;
            }
        }

        void TryDecodeFrame(MemoryStream frameData)
        {
            // ToArray copies the buffer, so the caller may clear frameData right after this
            // returns.
            var data = frameData.ToArray();
            decodeAttempts++;

            LogFrameInfo(data);

            // Frames under 100 bytes are logged but never decoded.
            if (data.Length < 100)
                return;

            // Decoders are tried in order: JPEG at offset 0, JPEG found within the first 200
            // bytes, then YUY2 by exact size. The first success ends the attempt, and a frame that
            // fits none is dropped.
            if (TryDecodeMjpeg(data))
                return;

            if (TryDecodeMjpegWithOffset(data))
                return;

            TryDecodeYuy2(data);
        }

        private void LogFrameInfo(byte[] data)
        {
            // Only the first three attempts are recorded, each as its length plus up to 16 leading
            // bytes in hex.
            if (decodeAttempts <= 3)
            {
                int showLen = Math.Min(data.Length, 16);
                string hex = data.Length > 0 ? BitConverter.ToString(data, 0, showLen) : "(empty)";
                firstFrameInfo += $"F{decodeAttempts}({data.Length})[{hex}] ";
            }
        }

        private bool TryDecodeMjpeg(byte[] data)
        {
            // Requires the SOI marker at the start; data.Length is at least 100 here, so the
            // indexing is in range. A null bitmap means the data did not decode.
            if (data[0] != 0xFF || data[1] != 0xD8) return false;
            var bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
            if (bitmap == null) return false;

            frameCount++;
            OnNewFrame?.Invoke(bitmap);
            return true;
        }

        private bool TryDecodeMjpegWithOffset(byte[] data)
        {
            // Applies only until the first frame has been decoded, and only to frames over 200
            // bytes.
            if (frameCount != 0 || data.Length <= 200) return false;

            // Looks for FF D8 from index 1 up to index 199. The first candidate that decodes is
            // used, decoding from there to the end of the data.
            for (int i = 1; i < Math.Min(data.Length - 1, 200); i++)
            {
                if (data[i] == 0xFF && data[i + 1] == 0xD8)
                {
                    var bitmap = BitmapFactory.DecodeByteArray(data, i, data.Length - i);
                    if (bitmap != null)
                    {
                        frameCount++;
                        OnNewFrame?.Invoke(bitmap);
                        return true;
                    }
                }
            }
            return false;
        }

        private void TryDecodeYuy2(byte[] data)
        {
            // Resolution is detected from the first frame that reaches this point and is never
            // re-detected, so frames of any other size are dropped.
            if (detectedWidth == 0)
            {
                DetectYuy2Resolution(data);
                // While no size is detected, status is reported for the first five decode
                // attempts; later attempts fail silently.
                if (detectedWidth == 0 && decodeAttempts <= 5)
                {
                    OnStatus?.Invoke($"Frame {data.Length}b: not JPEG, not standard YUY2");
                    return;
                }
            }

            // YUY2 uses two bytes per pixel, so 640 × 480 needs exactly 614400 bytes.
            if (detectedWidth > 0 && data.Length == detectedWidth * detectedHeight * 2)
            {
                var bitmap = Yuy2ToBitmap(data, detectedWidth, detectedHeight);
                if (bitmap != null)
                {
                    frameCount++;
                    OnNewFrame?.Invoke(bitmap);
                }
            }
        }

        void DetectYuy2Resolution(byte[] data)
        {
            foreach (var (w, h) in CommonResolutions)
            {
                if (data.Length == w * h * 2)
                {
                    detectedWidth = w; detectedHeight = h;
                    OnStatus?.Invoke($"Detected YUY2 {w}x{h} (frame={data.Length} bytes)");
                    return;
                }
            }
        }

        /// <summary>
        /// The listed sizes give distinct YUY2 byte counts, so at most one entry matches a frame,
        /// and only these sizes can be decoded.
        /// </summary>
        static readonly (int w, int h)[] CommonResolutions =
        {
            (640, 480), (320, 240), (160, 120), (800, 600), (1280, 720),
            (1920, 1080), (352, 288), (176, 144), (640, 360), (424, 240),
            (848, 480)
        };

        /// <summary>
        /// Each 4-byte group Y0 U Y1 V yields two horizontally adjacent pixels that share U and V.
        /// i steps over pixels two at a time, and oi = 2 × i indexes the bytes. This relies on
        /// width × height being even, which holds for every listed size.
        /// </summary>
        static Bitmap? Yuy2ToBitmap(byte[] yuy2, int width, int height)
        {
            var pixels = new int[width * height];

            for (int i = 0; i < width * height; i += 2)
            {
                int oi = i * 2;
                int y0 = yuy2[oi] & 0xFF;
                int u = yuy2[oi + 1] & 0xFF;
                int y1 = yuy2[oi + 2] & 0xFF;
                int v = yuy2[oi + 3] & 0xFF;
                pixels[i] = YuvToArgb(y0, u, v);
                pixels[i + 1] = YuvToArgb(y1, u, v);
            }

            var bmp = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888)!;
            bmp.SetPixels(pixels, 0, width, 0, 0, width, height);
            return bmp;
        }

        static int YuvToArgb(int y, int u, int v)
        {
            // Integer fixed-point conversion scaled by 256, with +128 for rounding, and each
            // channel clamped to 0–255. For Y = 16, U = V = 128: c = d = e = 0, so every channel
            // is 128 >> 8 = 0, black. Y = 235 gives (298 × 219 + 128) >> 8 = 255, white.
            int c = y - 16, d = u - 128, e = v - 128;
            int r = Math.Clamp((298 * c + 409 * e + 128) >> 8, 0, 255);
            int g = Math.Clamp((298 * c - 100 * d - 208 * e + 128) >> 8, 0, 255);
            int b = Math.Clamp((298 * c + 516 * d + 128) >> 8, 0, 255);
            // Alpha is forced to 0xFF, and the channels are packed in Android's ARGB int order.
            return unchecked((int)0xFF000000 | (r << 16) | (g << 8) | b);
        }

        /// <summary>Report diagnostic status after a fixed number of transfers.</summary>
        void ReportDiagnosticsIfNeeded()
        {
            // Both checks use exact equality, so each message fires at most once per
            // StartStreaming: at transfer 50 if no frames were decoded, or at transfer 5 if at
            // least one was.
            if (transferCount == 50 && frameCount == 0)
            {
                OnStatus?.Invoke($"50URBs: {totalBytes}B frames={frameCount} " +
                    $"decode={decodeAttempts} pkt={usedPktSize}\n" +
                    $"hdr={validHeaderCount} raw={rawScanCount} " +
                    $"mjpeg={isMjpeg}\n{negotiateLog}\n{firstFrameInfo}");
            }
            else if (transferCount == 5 && frameCount > 0)
            {
                OnStatus?.Invoke($"Streaming OK — {frameCount} frames decoded.");
            }
        }

        /// <summary>
        /// Build a diagnostic string for interface and endpoint configuration,
        /// used when no streaming endpoint is found.
        /// </summary>
        string GetDiagnostics()
        {
            // Lists every interface entry with class, subclass, id and endpoint count, plus each
            // endpoint's type, direction and size, to show why FindInterfaces found nothing
            // usable.
            var sb = new System.Text.StringBuilder();
            sb.AppendLine($"Device: {device!.DeviceName}  VID:{device.VendorId:X4} PID:{device.ProductId:X4}");
            sb.AppendLine($"Interfaces: {device.InterfaceCount}");
            for (int i = 0; i < device.InterfaceCount; i++)
            {
                var iface = device.GetInterface(i);
                sb.AppendLine($"  [{i}] class=0x{(int)iface!.InterfaceClass:X2} " +
                              $"sub=0x{(int)iface.InterfaceSubclass:X2} " +
                              $"id={iface.Id} eps={iface.EndpointCount}");
                for (int e = 0; e < iface.EndpointCount; e++)
                {
                    var ep = iface.GetEndpoint(e);
                    sb.AppendLine($"    ep[{e}] type={ep!.Type} dir={ep.Direction} " +
                                  $"maxPkt={ep.MaxPacketSize}");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Clears the flag, closes the connection, then waits up to one second for the read thread.
        /// The unmanaged URB memory is not freed here; FreeIsoResources handles it when the iso
        /// loop exits.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            running = false;
            if (connection != null) CloseConnection();
            readThread?.Join(1000);
            readThread = null;
        }

        void CloseConnection()
        {
            // Returning to the endpoint-less alternate setting stops isochronous streaming before
            // the interfaces are released. Each step catches its own exception, so later steps
            // still run.
            if (zeroAltIface != null && isIsochronous)
            {
                try { connection!.SetInterface(zeroAltIface); }
                catch (Exception ex) { OnStatus?.Invoke("SetInterface cleanup failed: " + ex.Message); }
            }
            // Releases the streaming entry, or the alternate-0 entry when no streaming entry was
            // chosen.
            try { connection!.ReleaseInterface(streamingIface ?? zeroAltIface!); }
            catch (Exception ex) { OnStatus?.Invoke("ReleaseInterface(streaming) failed: " + ex.Message); }
            if (controlIface != null)
            {
                try { connection!.ReleaseInterface(controlIface); }
                catch (Exception ex) { OnStatus?.Invoke("ReleaseInterface(control) failed: " + ex.Message); }
            }
            try { connection!.Close(); }
            catch (Exception ex) { OnStatus?.Invoke("Connection.Close failed: " + ex.Message); }
            // Clearing connection makes a second Dispose skip closing.
            connection = null;
        }

        /// <summary>
        /// Describes one URB layout: packet size and count, plus the sizes derived from them
        /// (UrbTotal = UrbFixed + PacketsPerUrb × 12, DataSize = MaxPkt × PacketsPerUrb). It is
        /// passed by value to every helper.
        /// </summary>
        private struct IsoStreamConfig
        {
            public int Fd;
            public int EpAddr;
            public int UrbFixed;
            public int MaxPkt;
            public int PacketsPerUrb;
            public int UrbTotal;
            public int DataSize;
        }
    }
}
