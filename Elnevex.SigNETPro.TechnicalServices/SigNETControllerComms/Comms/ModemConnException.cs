/*
 * Represents modem and serial-line failures as one exception type that pairs a text message with a
 * numbered error code. Message is overridden to read the public message field. The constructors
 * fill that field either from the caller's text or from a fixed text chosen by a switch over a
 * SerialError or ModemExceptions value. The code field defaults to general, and only the
 * constructors change it.
 */
using System;
using System.IO.Ports;

namespace Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms
{
    public class ModemConnException : Exception
    {
        public string message;

        /// <summary>
        /// Overrides Exception.Message, so callers holding this as Exception read this field too.
        /// </summary>
        public override string Message
        {
            get { return this.message; }
        }

		/// <summary>
		/// Stays general unless a code-taking constructor or a listed SerialError assigns it; the
		/// constructors that take only a string leave it at this default.
		/// </summary>
		private ModemExceptions errorCode = ModemExceptions.general;

        /// <summary>
        /// Codes sit in numbered bands: connection faults from 3001, serial-line faults from 3020
        /// to 3024, then listening and command faults at 3025 and 3026.
        /// </summary>
        public enum ModemExceptions
        {
            general = 3001,
            noCarrier = 3002,
            connectionFailed = 3003,
            modemTimeOut = 3009,

            SerialErrorFrame = 3020,
            SerialErrorRXOver = 3021,
            SerialErrorOverrun = 3022,
            SerialErrorRXParity = 3023,
            SerialErrorTXFull = 3024,

            listeningFailed = 3025,
            wrongCommand = 3026
        }

        /// <summary>
        /// The base class gets no text here, but Message reads the field, so callers still see this
        /// fixed text.
        /// </summary>
        public ModemConnException() : base()
        {
            this.message = "1 ModemConnException occurred.";
		}

        public ModemConnException(string message_) : base(message_)
        {
            this.message = message_;
        }

        public ModemConnException(string message_, Exception inner) : base(message_, inner)
        {
            this.message = message_;
        }

        /// <summary>
        /// A SerialError value not listed below leaves message, and so Message, null and the code
        /// as general.
        /// </summary>
        public ModemConnException(SerialError e)
        {
            switch (e)
            {
                case SerialError.Frame:
					this.errorCode = ModemExceptions.SerialErrorFrame;
                    this.message = "The hardware detected a framing error.";
                    break;
                case SerialError.RXOver:
					this.errorCode = ModemExceptions.SerialErrorRXOver;
                    this.message = "An input buffer overflow has occurred. There is either no room in the input buffer, or a character was received after the end-of-file (EOF) character.";
                    break;
                case SerialError.Overrun:
					this.errorCode = ModemExceptions.SerialErrorOverrun;
                    this.message = "A character-buffer overrun has occurred. The next character is lost.";
                    break;
                case SerialError.RXParity:
					this.errorCode = ModemExceptions.SerialErrorRXParity;
                    this.message = "The hardware detected a parity error.";
                    break;
                case SerialError.TXFull:
					this.errorCode = ModemExceptions.SerialErrorTXFull;
                    this.message = "The application tried to transmit a character, but the output buffer was full.";
                    break;

            }
        }

        /// <summary>
        /// Only general, listeningFailed and modemTimeOut keep their code. Any other value, such as
        /// noCarrier, falls to the default branch and becomes general with the generic text.
        /// </summary>
        public ModemConnException(ModemExceptions errCode)
        {
            this.errorCode = errCode;

            switch (errorCode)
            {
                case ModemExceptions.general:
                    this.message = "1 ModemConnException occurred.";
                    break;

                case ModemExceptions.listeningFailed:
                    this.message = "Modem Listening Initialization Failed.";
                    break;

                case ModemExceptions.modemTimeOut:
                    this.message = "Modem Time Out.";
                    break;

                default:
                    this.errorCode = ModemExceptions.general;
                    this.message = "1 ModemConnException occurred.";
                    break;
            }
        }

		/// <summary>
		/// Stores both values as given, with no remapping, so this is the constructor that can
		/// carry a code such as noCarrier or connectionFailed.
		/// </summary>
		public ModemConnException(ModemExceptions errCode, string msg)
		{
			this.errorCode = errCode;
			this.message = msg;
		}
    }
}
