/*
 * Declares what a controller link offers: connecting by direct port, IP or modem, disconnecting,
 * file download, keypad and display exchange, and reading controller data and character maps.
 */
namespace Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms
{
	public interface ISigNETController
	{
		bool DecompressConfigurationFile(string compressedFile, string decompressedFile);

        /// <summary>
        /// Each Connect method reports success as a bool and takes the password as its last
        /// argument.
        /// </summary>
        bool ConnectDirect(int port, string password);
		bool ConnectIP(string address, int port, string password);
		bool ConnectModem(int port, string dialNumber, string preDialString, int DialStringWait, string password);
		void Disconnect();
		bool CommandDownload(string pCFilePathName, string deviceFileName);

        bool WaitForResponse();
        bool GetRKDDisplay();
        bool SendKeyPadKeys(string keys);
        bool KeypadEditModeComplete(string display, string keyPressed);

        string getControllerData();
        bool GetUnicodeCharacters();
        string GetLanguageSpecificMapChar(int offset);
        void SetPassword(string password);

	} 
}
