using System;
using System.Collections.Generic;
using System.Text;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Shared.Communication.Framing
{
    /// <summary>
    /// Defines a frame. Contains frame specific data.
    /// </summary>
    public class Frame : IFrame
    {
        /// <summary>
        /// Starts with an empty data list, so ToString and length checks never see null FrameData
        /// from this constructor.
        /// </summary>
        public Frame() : this(new List<byte>())
        {
        }

        public Frame(List<byte> frameData)
        {
            FrameData = frameData;

            // Defaults: 2 seconds to wait for a reply and 3 resends after the first send.
            ReceiveTimeout = new TimeSpan(0, 0, 2);
            Retries = 3;
        }

        /// <summary>
        /// Holds the actual frame data.
        /// </summary>
        public List<byte> FrameData { get; set; }

        /// <summary>
        /// Gets or sets the timeout time after sending a frame.
        /// </summary>
        public TimeSpan ReceiveTimeout { get; set; }

        public object[] ParameterList { get; set; }

        /// <summary>
        /// Gets or sets the number of retries.
        /// </summary>
        public int Retries { get; set; }

        /// <summary>
        /// Frames with equal keys match requests to replies; null falls back to the handler's
        /// default key.
        /// </summary>
        public object FrameKey { get; set; }

        /// <summary>
        /// Null leaves the decision to the handler's FrameControlling setting.
        /// </summary>
        public bool? IsControlled { get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(FrameData.ToArray().ToHexStringDebugBigEndian());
            if (ParameterList != null)
            {
                sb.Append(" ParameterList: ");
                bool first = true;
                foreach (var parameter in ParameterList)
                {
                    if (!first) sb.Append("; ");
                    sb.Append(parameter);
                    first = false;
                }
            }
            return sb.ToString();
        }
    }
}
