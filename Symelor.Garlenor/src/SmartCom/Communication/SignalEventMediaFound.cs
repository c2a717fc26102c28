/*
 * Parses a media-found event: the payload goes through the crypto container's SessionCrypt, then
 * up to two media records are read and exposed through Medias. The Elostar and Elolegic properties
 * search that array by technology, and InsertedMedia prefers a LegicPrime medium over an Elostar
 * one. When nothing matches, these properties return a new placeholder Media with type None, so
 * callers get an object rather than null.
 */
using System;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.Kabafile;
using Symelor.Garlenor.Kabafile.Domain;
using Symelor.Garlenor.SmartCom.Security;

namespace Symelor.Garlenor.SmartCom.Communication
{
    [Serializable]
    internal class SignalEventMediaFound : Signal
    {
        protected Media[] _Medias;
        /// <summary>
        /// Only the public constructor sets this, and HandleReturn uses it on every call, so it
        /// must be set before any frame is parsed.
        /// </summary>
        private ErZeQuattro _CryptoContainer;

        public Media[] Medias { get { return _Medias; } }
        public Media ElostarMedia
        {
            get
            {
                // When two media share a technology, the first in the array is returned.
                if (_Medias != null)
                {
                    foreach (Media m in _Medias)
                        if (m.Technology == Media.MediaTechnology.Elostar)
                            return m;
                }
                return new Media(Media.MediaTypes.None, new Uid(0), Media.MediaTechnology.Elostar);
            }
        }
        public bool ElostarMediaInserted
        {
            get
            {
                if (_Medias != null)
                {
                    foreach (Media m in _Medias)
                        if (m.Technology == Media.MediaTechnology.Elostar)
                            return true;
                }
                return false;
            }
        }

        public Media ElolegicMedia
        {
            get
            {
                if (_Medias != null)
                {
                    foreach (Media m in _Medias)
                        if (m.Technology == Media.MediaTechnology.LegicPrime)
                            return m;
                }
                return new Media(Media.MediaTypes.None, new Uid(0), Media.MediaTechnology.LegicPrime);
            }
        }
        public bool ElolegicMediaInserted
        {
            get
            {
                if (_Medias != null)
                {
                    foreach (Media m in _Medias)
                        if (m.Technology == Media.MediaTechnology.LegicPrime)
                            return true;
                }
                return false;
            }
        }



        public Media InsertedMedia
        {
            get
            {
                // The Legic check comes first, so when both kinds are present the LegicPrime
                // medium is returned.
                if (this.ElolegicMediaInserted)
                    return ElolegicMedia;
                else if (this.ElostarMediaInserted)
                    return ElostarMedia;
                else
                    return new Media(Media.MediaTypes.None, new Uid(), Media.MediaTechnology.None);
            }
        }

        protected SignalEventMediaFound() : base(){}
        public SignalEventMediaFound(ErZeQuattro cryptoContainer, byte[] frame) : base() 
        {
            _CryptoContainer = cryptoContainer;
            HandleReturn(frame);
        }

        internal override void HandleReturn(byte[] frame)
        {
            int index = 4;
            _Command = (CommandCode)SystemLib.ArrayToUShort(frame, ref index);
            _Status = (CommandState)SystemLib.ArrayToUShort(frame, ref index);
            _Len = SystemLib.ArrayToUShort(frame, ref index);

            // Copies exactly _Len bytes after the 10-byte header before any status check, so error
            // replies also pass through SessionCrypt.
            byte[] data = SystemLib.ArrayToArray(frame, ref index, _Len);

            // decrypt the media raw data
            data = _CryptoContainer.SessionCrypt(data);

            index = 0;
            if (_Status == CommandState.StatusExecute || _Status == CommandState.StatusOK)
            {
                // The first 16 bits of the payload are read and discarded, so media records start
                // at payload offset 2.
                SystemLib.ArrayToUShort(data, ref index);

                // Six bytes is the smallest payload that holds the 2 skipped bytes and one record
                // of type, technology, UID length and a one-byte UID. Anything shorter gives null
                // rather than an empty array.
                if (_Len < 6)
                {
                    _Medias = null;
                    return;
                }

                // media 1
                Media media1 = new Media();
                media1.MediaType = (Media.MediaTypes)SystemLib.ArrayToByte(data, ref index);
                media1.Technology = (Media.MediaTechnology)SystemLib.ArrayToByte(data, ref index);
                // Each record is a type byte, a technology byte, a UID length byte, then that many
                // UID bytes.
                int uidLength = SystemLib.ArrayToByte(data, ref index);
                byte[] uid = SystemLib.ArrayToArray(data, ref index, uidLength);
                media1.UID = new Uid(uid);
                // media 2
                Media media2 = null;
                // A second record is read whenever bytes remain. With _Len 13 and a 4-byte first
                // UID, index is 9, and a second record with a one-byte UID ends exactly at 13.
                if (index < _Len)
                {
                    media2 = new Media();
                    media2.MediaType = (Media.MediaTypes)SystemLib.ArrayToByte(data, ref index);
                    media2.Technology = (Media.MediaTechnology)SystemLib.ArrayToByte(data, ref index);
                    uidLength = SystemLib.ArrayToByte(data, ref index);
                    uid = SystemLib.ArrayToArray(data, ref index, uidLength);
                    media2.UID = new Uid(uid);
                }

                if (media2 != null)
                {
                    _Medias = new Media[2];
                    _Medias[1] = media2;
                }
                else
                {
                    _Medias = new Media[1];
                }
                // media1 always goes to index 0 and media2 to index 1, so the array order matches
                // the frame.
                _Medias[0] = media1;
            }
            else
            {
                // Any status other than StatusExecute or StatusOK clears the list, so every lookup
                // property returns its placeholder.
                _Medias = null;
            }
        }

    } // class SignalEventMediaFound

} // namespace Symelor.Garlenor.SmartCom.Communication
