/*
 * Hides a text message in raw RGBA32 texture bytes and reads it back. Encoding wraps the message
 * in start/end markers and pads it with random characters to a power-of-two length. The result is
 * UTF-8 encoded and, with the encryption flag set, padded to a 256-byte multiple and passed to
 * R.Encrypt with the password repeated to 256 bytes. Decoding takes raw bytes from a texture or
 * text asset, applies a byte-pattern substitution (texture path only), passes them to R.Decrypt,
 * and returns the text between the markers, or empty on any failure. A lazily found or created
 * singleton holds these settings. Textures and text assets can be bulk-loaded from the Resources
 * folder named in TextureTextEncoderData, and each loaded asset is tried until one decodes.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class TextureTextEncoder : MonoBehaviour
{
    #region Singleton

    private static TextureTextEncoder _instance;

    public static TextureTextEncoder Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TextureTextEncoder>();
                if (_instance == null)
                {
                    // AddComponent runs Awake immediately on the new active object, so the forced
                    // instance also claims _instance and is kept across scenes.
                    _instance = new GameObject("TextureTextEncoder_FORCED").AddComponent<TextureTextEncoder>();
                }
            }

            return _instance;
        }
    }

    #endregion

    [Header("Text Asset")]
    [SerializeField]
    public TextAsset TextAssetFile;

    [Header("Runtime Usage Flags")]
    public bool LogInvalidMessage = true;

    [Header("Texture Saving Properties")]
    public string TextureName = "MyTexture";
    public const string TextureExtension = "png";

    [Header("Message must be non-empty")]
    [TextArea(1, 5)]
    public string Message;
    /// <summary>
    /// Decoding accepts text only if, after trimming, it starts with the start marker and contains
    /// the end marker anywhere later.
    /// </summary>
    private string StartingValidSequence = "##start##";
    private string EndingValidSequence = "##end##";
    private Encoding ChosenEncoding = Encoding.UTF8;

    private bool UseEncryption = true;

    [Header("Encryption - Password must be nonempty and unique, can be of any length")]
    public string PasswordToEncodeWith = "#";
    private Rijndael R = new Rijndael();

    /// <summary>
    /// Both sizes pass through Mathf.Max with their minimums, so values below 256 act as 256.
    /// </summary>
    private int MessageSize = 256;
    private const int _minMessageSize = 256;

    private int KeySize = 256;
    private const int _minKeySize = 256;

    [Header("Data")]
    public List<Texture2D> LoadedTextures = new List<Texture2D>();

    [Header("Data Text Assets")]
    public List<TextAsset> LoadedTextAssets = new List<TextAsset>();

    [Header("Testing")]
    public string AttemptedPassword = string.Empty;
    public string ResourceSinglePath = string.Empty;

    [Header("Preview - Useless")]
    public string EncryptedText;
    [Header("Preview - Useful")]
    public string DecryptedText;

    [HideInInspector]
    public byte[] _dummyEncode;

    /// <summary>
    /// Paired by index with OkSrc: DecodeToText replaces each occurrence of WrongDest[i] in the raw
    /// texture bytes with OkSrc[i]. Both lists need equal counts and each pair needs equal lengths.
    /// </summary>
    private List<byte[]> WrongDest = new List<byte[]>() { new byte[] { 207, 3, 251 } };
    private List<byte[]> OkSrc = new List<byte[]>() { new byte[] { 22, 174, 191 } };
    /// <summary>
    /// Pool of padding characters, all ASCII, so each one adds exactly one UTF-8 byte.
    /// </summary>
    private const string _randomChars = "abcdefghijklmnopqrstuvwxyz1234567890ABCDEFGHIJKLMNOPQRSTUVWXYZ!\"#$%&/()=?*\\.,-_+/^";

    #region Debug buttons

    /// <summary>
    /// DummyEncode and DummyDecode round-trip the message through _dummyEncode without a texture;
    /// decoding uses AttemptedPassword.
    /// </summary>
    public void DummyEncode()
    {
        _dummyEncode = EncryptMessageToBytes();
    }

    public void DummyDecode()
    {
        DecryptedText = DecryptMessageToText(_dummyEncode, AttemptedPassword);
    }

    public string DecodeCustomTextureToText(string attemptedPassword)
    {
        Texture2D tex = Resources.Load<Texture2D>(ResourceSinglePath);

        return DecodeToText(tex, attemptedPassword);
    }
    #endregion

    private void Awake()
    {
        if(_instance == null)
        {
            _instance = this;
        }
        // The first instance to wake claims _instance; any later one logs and destroys its own
        // GameObject before Initialize or DontDestroyOnLoad runs.
        if(_instance != this)
        {
            Debug.LogError("Destroying duplicate TextureTextEncoder");
            Destroy(gameObject);
            return;
        }

        Initialize();

        DontDestroyOnLoad(gameObject);
    }

    private void Initialize()
    {
    
    }

    /// <summary>
    /// Rounds the length up to a multiple of modSize and fills by cycling the source. With
    /// isRandom, every byte past the original length is random instead. Example: 300 bytes with
    /// modSize 256 become 512, with bytes 300–511 random. A 1-byte password becomes 256 copies of
    /// that byte. An empty source gives an empty array.
    /// </summary>
    private byte[] RepeatToSize(byte[] source, int modSize, bool isRandom)
    {
        int length        = source.Length;

        // find a needed "virtual" size, rounded up to a multiple of modSize
        int roundToMod    = Mathf.CeilToInt((float) length / (float) modSize) * modSize;

        // create new array and repeat bytes, or add random bytes if needed
        byte[] collection = new byte[roundToMod];
        for (int i = 0; i < collection.Length; i++)
        {
            if (isRandom && i >= length)
            {
                collection[i] = (byte)(UnityEngine.Random.Range(0, 256));
            }
            else
            {
                collection[i] = source[i % length];
            }
        }

        return collection;
    }

    /// <summary>
    /// The message bytes get random tail padding to a 256-byte multiple, and the password is cycled
    /// to exactly 256 bytes before both go to R.Encrypt. The result is also decoded as UTF-8 into
    /// the EncryptedText inspector preview.
    /// </summary>
    private byte[] Encrypt(byte[] textBytes, string password)
    {
        // parse password to bytes
        byte[] passwordBytes = ChosenEncoding.GetBytes(password);

        // repeat text
        textBytes    = RepeatToSize(textBytes, Mathf.Max(MessageSize, _minMessageSize), true);

        // repeat password
        passwordBytes = RepeatToSize(passwordBytes, Mathf.Max(KeySize, _minKeySize), false);

        // encode
        byte[] encryptedText = R.Encrypt(textBytes, passwordBytes, _minKeySize);
        EncryptedText = ChosenEncoding.GetString(encryptedText);
        return encryptedText;
    }

    /// <summary>
    /// Only the password is resized here, matching the 256-byte key used by Encrypt; the ciphertext
    /// is passed through unchanged. Sets the DecryptedText preview as a side effect.
    /// </summary>
    private byte[] Decrypt(byte[] textBytes, string password)
    {
        // parse password to bytes
        byte[] passwordBytes = ChosenEncoding.GetBytes(password);

        // repeat password
        passwordBytes = RepeatToSize(passwordBytes, Mathf.Max(KeySize, _minKeySize), false);
        
        // decode
        var decrytedText = R.Decrypt(textBytes, passwordBytes, _minKeySize);
        DecryptedText = ChosenEncoding.GetString(decrytedText);
        return decrytedText;
    }

    /// <summary>
    /// Computes the gap to the next power of two. Example: length 20 gives log2 ≈ 4.32, which
    /// rounds up to 5, so the target is 32 and 12 padding characters are added; length 16 needs
    /// none. The length counts characters, not encoded bytes.
    /// </summary>
    private string Get2thPadding(int originalLength, bool random)
    {
        float powerOf = Mathf.Log(originalLength, 2);
        powerOf = Mathf.CeilToInt(powerOf);

        int to2thPow = Mathf.RoundToInt(Mathf.Pow(2, powerOf));

        int spaceLeft = to2thPow - originalLength;

        if (random)
        {
            StringBuilder padding = new StringBuilder();

            for (int i = 0; i < spaceLeft; i++)
            {
                padding.Append( _randomChars[UnityEngine.Random.Range(0, _randomChars.Length)] );
            }

            return padding.ToString();
        }
        else
        {
            return new string(' ', spaceLeft);
        }
    }

    /// <summary>
    /// The padding goes after the end marker, so decoding cuts it off. Any exception is logged and
    /// a 2-byte array is returned instead of the message.
    /// </summary>
    private byte[] EncryptMessageToBytes()
    {
        try
        {
            string text = Message;

            // add parameters
            text = StartingValidSequence + text;
            text = text + EndingValidSequence;

            text = text + Get2thPadding(text.Length, true);

            byte[] bytesToEmbed = ChosenEncoding.GetBytes(text);

            if (UseEncryption)
            {
                bytesToEmbed = Encrypt(bytesToEmbed, PasswordToEncodeWith);
            }

            return bytesToEmbed;
        }
        catch (System.Exception e)
        {
            Debug.Log("Exception in encoding");
            Debug.LogException(e);

            return new byte[2];
        }
    }

    /// <summary>
    /// Returns the text strictly between the first start marker and the first following end marker;
    /// padding and random bytes after the end marker are discarded. A failed marker check or an
    /// exception yields string.Empty, which the bulk decoders treat as "not this asset".
    /// </summary>
    private string DecryptMessageToText(byte[] textContentBytes, string attemptedPassword)
    {
        try
        {
            if (UseEncryption)
            {
                textContentBytes = Decrypt(textContentBytes, attemptedPassword);
            }

            // convert bytes to string
            string textContent = ChosenEncoding.GetString(textContentBytes);

            // trim whitespaces
            textContent = textContent.Trim();

            // if has complete sequence
            if (textContent.StartsWith(StartingValidSequence) && textContent.Contains(EndingValidSequence))
            {
                // cut out starting valid sequence
                textContent = textContent.Substring(StartingValidSequence.Length);

                // cut out ending valid sequence
                textContent = textContent.Substring(0, textContent.IndexOf(EndingValidSequence));

                return textContent;
            }
            else
            {
                if (LogInvalidMessage)
                {
                    Debug.LogError("Invalid message");
                }
                return string.Empty;
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("Exception in decoding");
            Debug.LogException(e);

            return string.Empty;
        }
    }


    public Texture2D EncodeToTexture()
    {
        try
        {
            byte[] bytesToEmbed = EncryptMessageToBytes();

            // allocate texture
            int length          = bytesToEmbed.Length;
            // Sizes the texture from the byte count at 4 bytes per pixel. More than 8 pixels gives
            // a grid 8 rows high; otherwise a single row. Example: 512 bytes is 128 pixels, giving
            // 16×8; 24 bytes is 6 pixels, giving 6×1.
            length             /= 4; // one pixel can hold 4 bytes

            int a               = length > 8 ? length / 8 : length;
            int b               = length > 8 ? 8 : 1;

            int width           = a;
            int height          = b;

            const bool hasMip   = false;
            // Linear colour space and no mipmaps, so the stored bytes are used as the raw texture
            // data.
            var texture         = new Texture2D(width, height, TextureFormat.RGBA32, hasMip, linear:true); 

            // fill
            texture.LoadRawTextureData(bytesToEmbed);

            StringBuilder test = new StringBuilder();  // Strings are immutable, so we need a StringBuilder
            // Logs every embedded byte as space-separated decimals.
            for (int i = 0; i < bytesToEmbed.Length; i++)
            {
                test.Append(bytesToEmbed[i]);
                test.Append(" ");
            }

            Debug.Log(test.ToString());

            texture.Apply();

            return texture;
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);

            return null;
        }
    }

    /// <summary>
    /// A null texture or an empty password returns empty before any decoding. Otherwise the raw
    /// bytes get the pattern substitution, are logged, and are decrypted.
    /// </summary>
    public string DecodeToText(Texture2D tex, string attemptedPassword)
    {
        try
        {
            if (tex == null)
            {
                Debug.LogError("Texture was null, returning empty");
                return string.Empty;
            }
            if (string.IsNullOrEmpty(attemptedPassword))
            {
                Debug.LogError("Password was empty, returning empty");
                return string.Empty;
            }

            byte[] textContentBytes = tex.GetRawTextureData();

            // in-place fix of given texture to false byte values
            for (int i = 0; i < WrongDest.Count; i++)
            {
                // Scans for each pattern whose first byte matches and overwrites it in place in
                // the byte copy returned by GetRawTextureData.
                byte[] destPattern  = WrongDest[i];
                byte[] srcPattern   = OkSrc[i];

                int patternLength   = destPattern.Length;

                for (int k = 0; k < textContentBytes.Length - patternLength; k++)
                {
                    if (textContentBytes[k] == destPattern[0])
                    {
                        bool isMatch = true;
                        for (int j = 1;  j < patternLength; j++)
                        {
                            if (textContentBytes[k + j] != destPattern[j])
                            {
                                isMatch = false;
                                break;
                            }
                        }

                        if (isMatch)
                        {
                            for (int j = 0; j < patternLength; j++)
                            {
                                textContentBytes[k + j] = srcPattern[j];
                            }
                        }
                    }
                }
            }

            StringBuilder test = new StringBuilder();  // Strings are immutable, so we need a StringBuilder
            for (int i = 0; i < textContentBytes.Length; i ++)
            {
                test.Append(textContentBytes[i]);
                test.Append(" ");
            }

            Debug.Log(test.ToString());

            return DecryptMessageToText(textContentBytes, attemptedPassword);
        }
        catch (System.Exception e)
        {
            Debug.Log("Exception in decoding");
            Debug.LogException(e);

            return string.Empty;
        }
    }

    /// <summary>
    /// Replaces the whole list with every Texture2D under the configured Resources folder. An
    /// exception is logged and the previous list is left in place.
    /// </summary>
    public void LoadAllTextures()
    {
        try
        {
            LoadedTextures = new List<Texture2D>( Resources.LoadAll<Texture2D>(TextureTextEncoderData.Instance.ResourceFolderPath) );
        }
        catch (System.Exception e)
        {
            Debug.Log("Exception in loading textures");
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Clears the list before calling UnloadUnusedAssets so that the list's references no longer
    /// keep the textures loaded.
    /// </summary>
    public void UnloadTextures()
    {
        LoadedTextures.Clear();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Returns the first non-empty decode in list order. Each failed texture also logs its own
    /// error. Empty is returned when none decode or the list is empty.
    /// </summary>
    public string DecodeAnyTextureToText(string attemptedPassword)
    {
        for (int i = 0; i < LoadedTextures.Count; i++)
        {
            Texture2D tex = LoadedTextures[i];

            string decodedText = DecodeToText(tex, attemptedPassword);
            if (!string.IsNullOrEmpty(decodedText))
            {
                return decodedText;
            }
        }
        return string.Empty;
    }

    public void LoadAllTextAssets()
    {
        try
        {
            LoadedTextAssets = new List<TextAsset>(Resources.LoadAll<TextAsset>(TextureTextEncoderData.Instance.ResourceFolderPath));
        }
        catch (System.Exception e)
        {
            Debug.Log("Exception in loading textures");
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// The text-asset bytes go straight to decryption, without the texture byte-pattern
    /// substitution.
    /// </summary>
    public string DecodeAnyTextAssetToText(string attemptedPassword)
    {
        for (int i = 0; i < LoadedTextAssets.Count; i++)
        {
            TextAsset tex = LoadedTextAssets[i];
            
            var content = DecryptMessageToText(tex.bytes, attemptedPassword);
            if (!string.IsNullOrEmpty(content))
            {
                return content;
            }
        }
        return string.Empty;
    }
}
