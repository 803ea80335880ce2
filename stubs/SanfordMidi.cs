// Stand-in for Sanford.Multimedia.Midi, which is not served and drives winmm.dll. Its only ports
// are those of the recorder stand-in (RecorderStandIn.cs): what is sent goes to the recorder, and
// what the recorder answers is raised on another thread, as a driver's callback would be.
using System;
using System.Threading.Tasks;

namespace Sanford.Multimedia.Midi
{
    public struct MidiInCaps
    {
        public string name;
    }

    public struct MidiOutCaps
    {
        public string name;
    }

    public class SysExMessage
    {
        private readonly byte[] m_byData;

        public SysExMessage(byte[] data)
        {
            m_byData = (byte[])data.Clone();
        }

        public byte[] GetBytes()
        {
            return (byte[])m_byData.Clone();
        }
    }

    public class SysExMessageEventArgs : EventArgs
    {
        public SysExMessageEventArgs(SysExMessage message)
        {
            Message = message;
        }

        public SysExMessage Message { get; private set; }
    }

    public class InputDevice
    {
        private readonly object m_ObjLock = new object();
        private Task m_TaRaise = Task.CompletedTask;
        private bool m_BoRecording;

        public event EventHandler<SysExMessageEventArgs> SysExMessageReceived;

        public static int DeviceCount
        {
            get { return RecorderStandIn.g_BoPluggedIn ? 1 : 0; }
        }

        public static MidiInCaps GetDeviceCapabilities(int deviceID)
        {
            RecorderStandIn.REC_CheckPort(deviceID);
            return new MidiInCaps { name = RecorderStandIn.g_StrPortName };
        }

        /// <summary>
        /// Both flags are ignored here, so every message is raised on a pool thread, whereas
        /// Sanford with postEventsOnCreationContext true posts events to the context that created
        /// the device.
        /// </summary>
        public InputDevice(int deviceID, bool postEventsOnCreationContext, bool postDriverCallbackToDelegateQueue)
        {
            RecorderStandIn.REC_CheckPort(deviceID);
            RecorderStandIn.g_IDInput = this;
        }

        public void StartRecording()
        {
            m_BoRecording = true;
        }

        public void StopRecording()
        {
            m_BoRecording = false;
        }

        public void Close()
        {
            m_BoRecording = false;
            if (this == RecorderStandIn.g_IDInput)
            {
                RecorderStandIn.g_IDInput = null;
            }
        }

        /// <summary>
        /// Raises a message from the recorder on a pool thread, in the order the recorder sent them.
        /// </summary>
        internal void Receive(byte[] data, Action afterwards)
        {
            lock (m_ObjLock)
            {
                m_TaRaise = m_TaRaise.ContinueWith(task =>
                {
                    if (m_BoRecording)
                    {
                        SysExMessageReceived?.Invoke(this, new SysExMessageEventArgs(new SysExMessage(data)));
                    }
                    afterwards?.Invoke();
                }, TaskScheduler.Default);
            }
        }
    }

    public class OutputDeviceBase
    {
        public static int DeviceCount
        {
            get { return RecorderStandIn.g_BoPluggedIn ? 1 : 0; }
        }

        public static MidiOutCaps GetDeviceCapabilities(int deviceID)
        {
            RecorderStandIn.REC_CheckPort(deviceID);
            return new MidiOutCaps { name = RecorderStandIn.g_StrPortName };
        }
    }

    public class OutputDevice : OutputDeviceBase
    {
        public OutputDevice(int deviceID)
        {
            RecorderStandIn.REC_CheckPort(deviceID);
        }

        public bool RunningStatusEnabled { get; set; }

        public void Send(SysExMessage message)
        {
            RecorderStandIn.REC_Receive(message.GetBytes());
        }

        /// <summary>
        /// Does nothing in this stub, while Sanford's Close releases the output port.
        /// </summary>
        public void Close()
        {
        }
    }
}
