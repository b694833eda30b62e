/*
 * Example of Quaravel.Tools: a client and a server agree on an AES key over RSA, send a message
 * and an audio package through one framed byte buffer, and the server checks the client's address.
 */
using System;
using System.Linq;
using System.Net;
using Quaravel.Tools;

//The server hands its RSA public key to the client
EncryptionRSA serverRsa = new EncryptionRSA(), clientRsa = new EncryptionRSA();
clientRsa.setKey(serverRsa.getKey());

//The client picks AES and sends its key encrypted with the server's public key
Encryption client = Encryption.create("aes"), server = Encryption.create("aes");
byte[] sealedKey = clientRsa.encode(Crypt.keyFromHex(client.getKey()));
server.setKey(Crypt.keyToHex(serverRsa.decode(sealedKey)));
Console.WriteLine("cyphers: " + Encryption.getAvailableCyphers() + ", shared AES key: " + (server.getKey() == client.getKey()));

//The client frames a message and an audio package into one buffer
AudioPackage audio = new AudioPackage(client, 4, 1);
audio.setRunNumber(1);
audio.setAudioSource(7);
audio.setAudioCodec("pcm ");
audio.setAudioDest(0, 3);
audio.setAudioDestType(0, AudioPackage.DestType.CHANNEL);
audio.setAudioData(new byte[] { 1, 2, 3, 4 }, 4);
byte[] buffer = new Package(client, "hello server").getFrame().Concat(audio.getFrame()).ToArray();

//The server reads them back
int offset = 0;
Console.WriteLine("message: " + Package.read(server, buffer, buffer.Length, ref offset).getMessage());
AudioPackage received = new AudioPackage(Package.read(server, buffer, buffer.Length, ref offset));
byte[] samples = new byte[16];
int length = 0;
received.getAudioData(samples, ref length);
Console.WriteLine("audio: source " + received.getAudioSource() + ", codec " + received.getAudioCodec() + ", to " + received.getAudioDest(0) + ", data " + BitConverter.ToString(samples, 0, length));

//The server checks the client's address against its ban list
IPAddress clientAddress = IPAddress.Parse("192.168.1.77");
foreach (string ban in new[] { "10.0.0.5", "192.168.1.0/24" })
{
    IPAddress address;
    int mask;
    bool banned = IpTools.verifyCIDRAddress(ban, out address, out mask) ? IpTools.matchIPToCIDR(address, mask, clientAddress) : IpTools.verifyIPAddress(ban, out address) && address.Equals(clientAddress);
    Console.WriteLine("ban " + ban + ": " + (banned ? "client banned" : "client allowed"));
}
