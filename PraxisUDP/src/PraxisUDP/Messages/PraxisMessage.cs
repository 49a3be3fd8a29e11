using MegaGuard.Global;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Libs.PraxisUDP.Messages
{
    public abstract class PraxisMessage
    {
        #region Resources

        /// <summary>
        /// The map is built once, on first use, and only from this assembly. Subclasses without
        /// PraxisMessageTypeAttribute are left out, so reading Type on one of them throws.
        /// </summary>
        private static Lazy<Dictionary<Type, PraxisMessageType>> _MessageTypes =
            new Lazy<Dictionary<Type, PraxisMessageType>>(() =>
                Assembly.GetExecutingAssembly().GetTypes()
                    .Where(x => typeof(PraxisMessage).IsAssignableFrom(x))
                    .Select(x => new
                    {
                        Type = x,
                        Attribute = x.GetCustomAttribute<PraxisMessageTypeAttribute>()
                    })
                    .Where(x => x.Attribute != null)
                    .ToDictionary(
                        x => x.Type,
                        x => x.Attribute.Value
                    )
            );

        private static Dictionary<Type, PraxisMessageType> MessageTypes
        {
            get { return _MessageTypes.Value; }
        }

        #endregion Resources

        #region Properties

        public ushort Length { get; protected set; }

        public PraxisMessageType MessageID { get; protected set; }

        public PraxisMessageType Type
        {
            get { return MessageTypes[GetType()]; }
        }

        #endregion Properties

        #region Methods

        public static IEnumerable<PraxisMessage> FromBytes(List<byte> buffer, PraxisMessageType messageID)
        {
            List<PraxisMessage> Result = new List<PraxisMessage>();

            // An unknown ID drops the whole buffer and returns null, not an empty list.
            if (!MessageTypes.ContainsValue(messageID))
            {
                buffer.Clear();

                return null;
            }

            // If several classes share one ID, this takes whichever the dictionary yields first.
            Type type = MessageTypes.First(x => x.Value == messageID).Key;

            do
            {
                // Each mapped type needs a public parameterless constructor.
                PraxisMessage message = Activator.CreateInstance(type) as PraxisMessage;
                int remaining = buffer.Count;

                message.MessageID = messageID;
                message.SetPropertiesFromBytes(buffer);

                Result.Add(message);

                // A parse that consumes no bytes would loop forever. The buffer is dropped
                // instead, and the one message already added is still returned.
                if (buffer.Count >= remaining)
                {
                    buffer.Clear();
                    break;
                }
            } while (buffer.Count > 0);

            return Result;
        }

        public virtual void SetPropertiesFromBytes(List<byte> buffer)
        {
            return;
        }

        public virtual byte[] ToBytes()
        {
            return new byte[0];
        }

        #endregion Methods
    }
}
