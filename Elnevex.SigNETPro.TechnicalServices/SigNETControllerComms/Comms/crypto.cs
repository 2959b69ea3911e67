namespace Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms
{
    /// <summary>
    /// RC4 of one direction of a panel session. Each object keeps its own keystream, which runs on
    /// from one call to the next, so a sender's object and its peer's stay in step.
    /// </summary>
    public class crypto
    {
        // The protocol's key, one constant shared by both ends.
        private const string RC4_KEY = "SigNET";

        private rc4_key_t key;

        public crypto()
        {
            char[] state = new char[256];
            for (int i = 0; i < 256; i++)
            {
                state[i] = (char)i;
            }
            int j = 0;
            for (int i = 0; i < 256; i++)
            {
                j = (j + state[i] + (byte)RC4_KEY[i % RC4_KEY.Length]) & 0xFF;
                char swap = state[i];
                state[i] = state[j];
                state[j] = swap;
            }
            key.state = new string(state);
            key.x = (char)0;
            key.y = (char)0;
        }

        /// <summary>
        /// XORs the first len chars (each one byte, ISO-8859-1) with the next len bytes of the
        /// keystream; chars after len are copied as they are.
        /// </summary>
        public void crypto_rc4(ref string inData, ref string outData, int len)
        {
            char[] state = key.state.ToCharArray();
            char[] data = inData.ToCharArray();
            int x = key.x;
            int y = key.y;
            if (len > data.Length)
            {
                len = data.Length;
            }
            for (int i = 0; i < len; i++)
            {
                x = (x + 1) & 0xFF;
                y = (y + state[x]) & 0xFF;
                char swap = state[x];
                state[x] = state[y];
                state[y] = swap;
                data[i] = (char)((data[i] ^ state[(state[x] + state[y]) & 0xFF]) & 0xFF);
            }
            key.state = new string(state);
            key.x = (char)x;
            key.y = (char)y;
            outData = new string(data);
        }
    }
}
