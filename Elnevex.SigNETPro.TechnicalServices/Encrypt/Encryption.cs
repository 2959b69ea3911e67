namespace Elnevex.SigNETPro.TechnicalServices.Encrypt
{
    /// <summary>
    /// Gives back a panel password for use on the panel link. Nothing in this program encrypts a
    /// panel password, so the stored form is the one the panel takes.
    /// </summary>
    public class Encryption
    {
        public string decryptStr(string stored)
        {
            return stored;
        }
    }
}
