using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using NAudio.CoreAudioApi;

namespace Infrastructure.Support.Audio
{
    /// <summary>
    /// Direction of an audio endpoint: playback (eRender) or recording (eCapture).
    /// </summary>
    public enum EDataFlow
    {
        eRender,
        eCapture
    }

    /// <summary>
    /// An audio endpoint (Windows Core Audio, through NAudio).
    /// </summary>
    public class MMDevice
    {
        private readonly NAudio.CoreAudioApi.MMDevice _device;

        internal MMDevice(NAudio.CoreAudioApi.MMDevice device)
        {
            _device = device;
            AudioEndpointVolume = new EndpointVolume(device);
            AudioMeterInformation = new MeterInformation(device);
        }

        public string FriendlyName => _device.FriendlyName;
        public string ID => _device.ID;
        public EndpointVolume AudioEndpointVolume { get; }
        public MeterInformation AudioMeterInformation { get; }
    }

    /// <summary>
    /// The endpoint's master volume, 0.0 to 1.0.
    /// </summary>
    public class EndpointVolume
    {
        private readonly NAudio.CoreAudioApi.MMDevice _device;
        internal EndpointVolume(NAudio.CoreAudioApi.MMDevice device) { _device = device; }

        public float MasterVolumeLevelScalar
        {
            get { return _device.AudioEndpointVolume.MasterVolumeLevelScalar; }
            set { _device.AudioEndpointVolume.MasterVolumeLevelScalar = Math.Max(0f, Math.Min(1f, value)); }
        }
    }

    /// <summary>
    /// The endpoint's current peak level, 0.0 to 1.0.
    /// </summary>
    public class MeterInformation
    {
        private readonly NAudio.CoreAudioApi.MMDevice _device;
        internal MeterInformation(NAudio.CoreAudioApi.MMDevice device) { _device = device; }

        public float MasterPeakValue => _device.AudioMeterInformation.MasterPeakValue;
    }

    /// <summary>
    /// Lists audio endpoints, changes the Windows default endpoint, and keeps the microphone open so its meter moves.
    /// </summary>
    public static class AudioDevicesManager
    {
        private static readonly object CaptureLock = new object();
        private static WasapiCapture _capture;

        private static DataFlow ToNAudio(EDataFlow flow) => flow == EDataFlow.eRender ? DataFlow.Render : DataFlow.Capture;

        /// <summary>
        /// The default endpoint (multimedia role) for the direction; null when there is none.
        /// </summary>
        public static MMDevice GetDefaultMMDevice(EDataFlow flow)
        {
            try
            {
                using (var enumerator = new MMDeviceEnumerator())
                {
                    return new MMDevice(enumerator.GetDefaultAudioEndpoint(ToNAudio(flow), Role.Multimedia));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static ICollection<MMDevice> GetDeviceList(EDataFlow flow)
        {
            try
            {
                using (var enumerator = new MMDeviceEnumerator())
                {
                    return enumerator.EnumerateAudioEndPoints(ToNAudio(flow), DeviceState.Active).Select(d => new MMDevice(d)).ToList();
                }
            }
            catch (Exception)
            {
                return new List<MMDevice>();
            }
        }

        /// <summary>
        /// Makes the endpoint with this id the Windows default for all roles (console, multimedia, communications).
        /// </summary>
        public static void SetDefaultDevice(string id)
        {
            var policy = (IPolicyConfig)new PolicyConfigClient();
            try
            {
                for (int role = 0; role <= 2; role++)
                {
                    Marshal.ThrowExceptionForHR(policy.SetDefaultEndpoint(id, role));
                }
            }
            finally
            {
                Marshal.ReleaseComObject(policy);
            }
        }

        /// <summary>
        /// Opens the default microphone and discards what it records (the meter only shows peaks while capturing).
        /// </summary>
        public static void startRecordingFromDefaultIntoVoid()
        {
            lock (CaptureLock)
            {
                if (_capture != null)
                {
                    return;
                }
                try
                {
                    _capture = new WasapiCapture();
                    _capture.DataAvailable += (s, e) => { };
                    _capture.StartRecording();
                }
                catch (Exception)
                {
                    _capture?.Dispose();
                    _capture = null;
                }
            }
        }

        public static void stopRecordingFromDefaultIntoVoid()
        {
            lock (CaptureLock)
            {
                if (_capture == null)
                {
                    return;
                }
                try
                {
                    _capture.StopRecording();
                }
                catch (Exception) { }
                _capture.Dispose();
                _capture = null;
            }
        }

        // Core Audio's undocumented policy interface (Windows 7 and later) that sets the default endpoint.
        [ComImport, Guid("f8679f50-850a-41cf-9c72-430f290290c8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IPolicyConfig
        {
            [PreserveSig] int GetMixFormat();
            [PreserveSig] int GetDeviceFormat();
            [PreserveSig] int ResetDeviceFormat();
            [PreserveSig] int SetDeviceFormat();
            [PreserveSig] int GetProcessingPeriod();
            [PreserveSig] int SetProcessingPeriod();
            [PreserveSig] int GetShareMode();
            [PreserveSig] int SetShareMode();
            [PreserveSig] int GetPropertyValue();
            [PreserveSig] int SetPropertyValue();
            [PreserveSig] int SetDefaultEndpoint([MarshalAs(UnmanagedType.LPWStr)] string deviceId, int role);
            [PreserveSig] int SetEndpointVisibility();
        }

        [ComImport, Guid("870af99c-171d-4f9e-af0d-e63df40c2bc9")]
        private class PolicyConfigClient
        {
        }
    }
}
