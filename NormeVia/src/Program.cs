/*
 * Activates against a remote service using a code from the command line and a Base64-encoded path
 * to a session file. The file holds three space-separated fields, which are joined with the
 * activation code, a literal tag and a fresh random 32-hex-digit token, then Base64-encoded and
 * posted as a form field. The decoded reply is printed. A rejection empties the session file,
 * while an update rewrites it with the new token in place of the third field.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Security.Cryptography;

namespace NormeVia
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// Any argument count other than two prints a message and exits without touching any
			// file.
			if( args.Length != 2 )
				Console.Write("Incorrect Parameter");
			else
			{
				String ActCode = args[0];
				// The second argument is the file path itself in Base64, decoded as ASCII.
				String ActFile = Encoding.ASCII.GetString( Convert.FromBase64String(args[1]) );

				if( File.Exists( ActFile ) )
				{
					byte[] Buff;
					String FileContent = Encoding.ASCII.GetString( Convert.FromBase64String( File.ReadAllText( ActFile, Encoding.ASCII ) ) );

					//check if file is valid
					String[]	SplittedPara = FileContent.Split( new Char[]{' '} );
					// Decoded file text that does not split into exactly three fields is silently
					// ignored.
					if( SplittedPara.Length == 3 )
					{
						String	BackupAct = SplittedPara[0];
						String	SessionCode = SplittedPara[1];
						String	NativeCode = SplittedPara[2];
						String DataSent = BackupAct + " " + ActCode + " " + SessionCode + " ";

						RandomNumberGenerator rng = new RNGCryptoServiceProvider();
						// Sixteen random bytes become 32 lowercase hex characters; for example,
						// byte 0x0A gives "0a".
						byte[] HashByte = new byte[16];
						rng.GetBytes( HashByte );
						String DataSent2 = "";

						//convert to hex string
						for( int i = 0; i < HashByte.Length; i++ )
							DataSent2 = DataSent2 + ( HashByte[i].ToString( "x2" ) );

						DataSent = DataSent + NativeCode + " CSS " + DataSent2;

						DataSent = Convert.ToBase64String( Encoding.ASCII.GetBytes(DataSent) );

						WebRequest wr = WebRequest.Create("http://activation-host.example/services/activation/index.php");
						wr.ContentType = "application/x-www-form-urlencoded";
						wr.Method = "POST";
						String tempData = "DATA=" + DataSent;
						Byte[] ByteTempData = Encoding.ASCII.GetBytes(tempData);
						Stream reqStream = null;
						StreamReader respReader=null;

						try
						{
							wr.ContentLength = ByteTempData.Length;
							reqStream = wr.GetRequestStream();
							reqStream.Write( ByteTempData, 0, ByteTempData.Length );
							reqStream.Close();
							reqStream = null;
							
							WebResponse wr_resp = wr.GetResponse();
							respReader = new StreamReader( wr_resp.GetResponseStream() );
							// The reply body is itself Base64, and surrounding whitespace is
							// trimmed before decoding.
							String RecvData = Encoding.ASCII.GetString( Convert.FromBase64String( respReader.ReadToEnd().Trim() ) );

							respReader.Close();
							respReader = null;

							System.Console.WriteLine(RecvData);
							// Any other reply leaves the session file as it was.
							if( ( RecvData == "INVALID ACTIVATION CODE" ) || ( RecvData == "INVALID SESSION CODE" ) )
							{
								FileStream FileWrite=null;
								try
								{
									// File.Create truncates, so the session file is left empty.
									FileWrite = File.Create( ActFile );
									FileWrite.Close();
								}
								catch( IOException )
								{
									if( FileWrite != null )
										FileWrite.Close();
								}
							}
							else if( RecvData == "SESSION UPDATED" )
							{
								// The stored record keeps the first two fields but replaces the
								// third with the new random token.
								DataSent = BackupAct + " " + SessionCode + " " + DataSent2;
								DataSent = Convert.ToBase64String( Encoding.ASCII.GetBytes(DataSent) );
								
								FileStream FileWrite=null;
								try
								{
									FileWrite = File.Create( ActFile );
									Buff = Encoding.ASCII.GetBytes(DataSent);
									FileWrite.Write( Buff, 0, Buff.Length );
									FileWrite.Close();
								}
								catch( IOException )
								{
									if( FileWrite != null )
										FileWrite.Close();
								}
							}
						}
						catch( WebException )
						{
							// On a network error nothing is written to the session file.
							if( reqStream != null )
								reqStream.Close();

							if( respReader != null )
								respReader.Close();
						}
					}
				}
			}
		}
	}
}
