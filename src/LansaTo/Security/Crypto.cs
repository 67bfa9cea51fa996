/*
 * Encrypts and decrypts files and streams with AES, using a key and IV kept per instance that are
 * either generated or passed in as bytes or Base64. Each operation checks its arguments and that
 * key and IV are non-empty, then builds a fresh Aes object in its default CBC mode with PKCS7
 * padding, so one instance can run any number of operations with the same key and IV. Data passes
 * through a CryptoStream in 1 MiB chunks, and both file methods need an output file that does not
 * exist yet.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace LansaTo.Security
{
    public class Crypto
    {
        private byte[] key;
        private byte[] iv;

        // Construtor que gera uma nova chave e IV
        public Crypto()
        {
            // Setting KeySize to 256 before reading Key makes the generated key 32 bytes; the
            // generated IV is 16 bytes, the AES block size.
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.KeySize = 256;
                aesAlg.Mode = CipherMode.CBC;
                key = aesAlg.Key;
                iv = aesAlg.IV;
            }
        }

        // Construtor que aceita a chave e IV gerados anteriormente
        public Crypto(byte[] key, byte[] iv)
        {
            // Keeps the caller's arrays without copying, so later changes to them change what this
            // instance encrypts and decrypts with.
            this.key = key;
            this.iv = iv;
        }

        // Construtor que aceita a chave e IV em formato Base64
        public Crypto(string base64Key, string base64IV)
        {
            // Invalid Base64 throws FormatException here, and a null string throws
            // ArgumentNullException.
            key = Convert.FromBase64String(base64Key);
            iv = Convert.FromBase64String(base64IV);
        }

        // Método para criptografar um arquivo AES
        public void EncryptFile(string inputFilePath, string outputFilePath)
        {
            // Trim makes a whitespace-only path count as empty.
            if (string.IsNullOrEmpty(inputFilePath.Trim()))
            {
                throw new ArgumentException("O caminho do arquivo de origem especificado é inválido.");
            }

            if (string.IsNullOrEmpty(outputFilePath.Trim()))
            {
                throw new ArgumentException("O caminho do arquivo destino especificado é inválido.");
            }

            if (key == null || key.Length == 0)
            {
                throw new ArgumentException("A chave de criptografia não foi especificada.");
            }

            if (iv == null || iv.Length == 0)
            {
                throw new ArgumentException("O vetor de inicialização não foi especificado (IV).");
            }

            using (Aes aesAlg = Aes.Create())
            {
                // The Key setter accepts only 16, 24 or 32 bytes and the IV setter only 16, so a
                // wrong-size key or IV fails here rather than at the checks above.
                aesAlg.Key = key;
                aesAlg.IV = iv;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // CreateNew throws IOException if the output file exists; because it is created
                // before the input is opened, a missing input still leaves a new output file.
                using (FileStream fsOutput = new FileStream(outputFilePath, FileMode.CreateNew))
                {
                    // Disposing the CryptoStream before the output FileStream writes the padded
                    // final block; with PKCS7 a 100-byte file encrypts to 112 bytes and a 32-byte
                    // file to 48.
                    using (CryptoStream csEncrypt = new CryptoStream(fsOutput, encryptor, CryptoStreamMode.Write))
                    {
                        using (FileStream fsInput = new FileStream(inputFilePath, FileMode.Open))
                        {
                            // A 2.5 MiB file takes three reads of this buffer before Read returns
                            // 0.
                            byte[] buffer = new byte[1048576];
                            int bytesRead;

                            while ((bytesRead = fsInput.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                csEncrypt.Write(buffer, 0, bytesRead);
                            }
                        }
                    }
                }
            }
        }

        // Método para descriptografar um arquivo AES
        public void DecryptFile(string inputFilePath, string outputFilePath)
        {
            if (string.IsNullOrEmpty(inputFilePath.Trim()))
            {
                throw new ArgumentException("O caminho do arquivo de origem especificado é inválido.");
            }

            if (string.IsNullOrEmpty(outputFilePath.Trim()))
            {
                throw new ArgumentException("O caminho do arquivo destino especificado é inválido.");
            }

            if (key == null || key.Length == 0)
            {
                throw new ArgumentException("A chave de criptografia não foi especificada.");
            }

            if (iv == null || iv.Length == 0)
            {
                throw new ArgumentException("O vetor de inicialização não foi especificado (IV).");
            }

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // The input is opened before the output is created, so a missing input leaves no
                // output file.
                using (FileStream fsInput = new FileStream(inputFilePath, FileMode.Open))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(fsInput, decryptor, CryptoStreamMode.Read))
                    {
                        // A wrong key or corrupted data usually fails with CryptographicException
                        // at the final block, after earlier chunks may already be in the output
                        // file.
                        using (FileStream fsOutput = new FileStream(outputFilePath, FileMode.CreateNew))
                        {
                            byte[] buffer = new byte[1048576];
                            int bytesRead;

                            // Padding is stripped on the last read, so 112 bytes of ciphertext
                            // from a 100-byte file decrypt back to 100.
                            while ((bytesRead = csDecrypt.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                fsOutput.Write(buffer, 0, bytesRead);
                            }
                        }
                    }
                }
            }
        }

        // Método para descriptografar um Stream AES
        public void DecryptStream(Stream inputStream, Stream outputStream)
        {
            if (inputStream == null)
            {
                throw new ArgumentException("O Stream de origem especificado é inválido.");
            }

            if (outputStream == null)
            {
                throw new ArgumentException("O Stream destino especificado é inválido.");
            }

            if (key == null || key.Length == 0)
            {
                throw new ArgumentException("A chave de criptografia não foi especificada.");
            }

            if (iv == null || iv.Length == 0)
            {
                throw new ArgumentException("O vetor de inicialização não foi especificado (IV).");
            }

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Disposing this CryptoStream also disposes inputStream, so the caller cannot
                // reuse it afterwards.
                using (CryptoStream csDecrypt = new CryptoStream(inputStream, decryptor, CryptoStreamMode.Read))
                {
                    byte[] buffer = new byte[1048576];
                    int bytesRead;

                    while ((bytesRead = csDecrypt.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        outputStream.Write(buffer, 0, bytesRead);
                    }

                    // The output stream is closed here too; a MemoryStream can still return its
                    // bytes through ToArray after closing.
                    outputStream.Close();
                }
            }
        }
    }
}
