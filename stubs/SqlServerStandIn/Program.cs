// A stand-in for SQL Server Express, for this machine only: it is not SQL Server. It listens on
// 127.0.0.1, speaks the part of TDS that Mono's SqlClient uses (PRELOGIN without encryption, LOGIN7
// with any login, SQL batches and sp_executesql calls with nvarchar and int parameters), and hands
// every statement to SQLite in one database file, created from the shipped schema when it is new.
// Usage: dotnet run -- [port (1433)] [database file (daroo.db)]
namespace SqlServerStandIn
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using Microsoft.Data.Sqlite;

    public class Program
    {
        private const int PacketSize = 4096;

        // SQL_Latin1_General_CP1_CI_AS, sent with every nvarchar column.
        private static readonly byte[] Collation = new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly string connectionString;

        private Program(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public static void Main(string[] args)
        {
            int port = (args.Length > 0) ? int.Parse(args[0]) : 1433;
            string file = Path.GetFullPath((args.Length > 1) ? args[1] : "daroo.db");
            string connectionString = "Data Source=" + file;
            if (!File.Exists(file))
            {
                using (SqliteConnection connection = new SqliteConnection(connectionString))
                {
                    connection.Open();
                    SqliteCommand command = connection.CreateCommand();
                    command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Table_group_kala.sql"));
                    command.ExecuteNonQuery();
                }
            }
            Program program = new Program(connectionString);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in on 127.0.0.1," + port + ", database " + file);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => program.Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            using (SqliteConnection connection = new SqliteConnection(this.connectionString))
            {
                connection.Open();
                try
                {
                    byte type;
                    byte[] message;
                    while (Program.ReadMessage(stream, out type, out message))
                    {
                        byte[] reply;
                        if (type == 0x12)
                        {
                            reply = Program.PreLoginReply();
                        }
                        else if (type == 0x10)
                        {
                            reply = Program.LoginReply();
                        }
                        else if (type == 0x01)
                        {
                            int headers = BitConverter.ToInt32(message, 0);
                            string sql = Encoding.Unicode.GetString(message, headers, message.Length - headers);
                            reply = this.Execute(connection, sql, new List<SqliteParameter>());
                        }
                        else if (type == 0x03)
                        {
                            reply = this.ExecuteRpc(connection, message);
                        }
                        else
                        {
                            Console.Error.WriteLine("Unsupported TDS message type " + type);
                            // A message of any other type, such as an attention (0x06), closes the
                            // connection without a reply; SQL Server acknowledges an attention
                            // with a DONE token.
                            return;
                        }
                        Program.WriteMessage(stream, reply);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static bool ReadMessage(Stream stream, out byte type, out byte[] message)
        {
            MemoryStream body = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!Program.ReadFully(stream, header, 8))
                {
                    message = null;
                    return false;
                }
                type = header[0];
                byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
                if (!Program.ReadFully(stream, payload, payload.Length))
                {
                    message = null;
                    return false;
                }
                body.Write(payload, 0, payload.Length);
            }
            while ((header[1] & 0x01) == 0);
            message = body.ToArray();
            return true;
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int count)
        {
            int done = 0;
            while (done < count)
            {
                int read = stream.Read(buffer, done, count - done);
                if (read == 0)
                {
                    return false;
                }
                done += read;
            }
            return true;
        }

        private static void WriteMessage(Stream stream, byte[] message)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(message.Length - offset, PacketSize - 8);
                bool last = (offset + length) == message.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = packetId++;
                Array.Copy(message, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            }
            while (offset < message.Length);
        }

        private static byte[] PreLoginReply()
        {
            // Options VERSION, ENCRYPTION (0x02: not supported) and INSTOPT, then their data.
            return new byte[]
            {
                0x00, 0x00, 0x10, 0x00, 0x06,
                0x01, 0x00, 0x16, 0x00, 0x01,
                0x02, 0x00, 0x17, 0x00, 0x01,
                0xFF,
                0x0B, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x02,
                0x00
            };
        }

        private static byte[] LoginReply()
        {
            BinaryWriter writer = new BinaryWriter(new MemoryStream());
            // The database is reported as Database_daroo after every login, whatever Initial
            // Catalog the client asked for; SQL Server reports the database it actually switched
            // to.
            Program.WriteEnvChange(writer, 1, Program.VarChar("Database_daroo"), Program.VarChar("master"));
            byte[] collation = new byte[] { 0x05, 0, 0, 0, 0, 0 };
            Array.Copy(Collation, 0, collation, 1, 5);
            Program.WriteEnvChange(writer, 7, collation, new byte[] { 0x00 });
            // The packet size is always reported as 4096, regardless of the size in the LOGIN7
            // message; SQL Server answers with the size it negotiated.
            Program.WriteEnvChange(writer, 4, Program.VarChar(PacketSize.ToString()), Program.VarChar(PacketSize.ToString()));
            byte[] name = Program.VarChar("SQL Server stand-in");
            writer.Write((byte)0xAD);
            writer.Write((ushort)(1 + 4 + name.Length + 4));
            writer.Write((byte)0x01);
            writer.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            writer.Write(name);
            writer.Write(new byte[] { 11, 0, 0, 0 });
            Program.WriteDone(writer, 0x00, 0);
            return ((MemoryStream)writer.BaseStream).ToArray();
        }

        private static void WriteEnvChange(BinaryWriter writer, byte type, byte[] newValue, byte[] oldValue)
        {
            writer.Write((byte)0xE3);
            writer.Write((ushort)(1 + newValue.Length + oldValue.Length));
            writer.Write(type);
            writer.Write(newValue);
            writer.Write(oldValue);
        }

        private static byte[] VarChar(string text)
        {
            byte[] bytes = new byte[1 + (text.Length * 2)];
            bytes[0] = (byte)text.Length;
            Encoding.Unicode.GetBytes(text, 0, text.Length, bytes, 1);
            return bytes;
        }

        private static void WriteDone(BinaryWriter writer, ushort status, long count)
        {
            writer.Write((byte)0xFD);
            writer.Write(status);
            writer.Write((ushort)0);
            writer.Write(count);
        }

        /// <summary>
        /// Reads a call of sp_executesql: @stmt, @params, then the statement's own parameters.
        /// </summary>
        private byte[] ExecuteRpc(SqliteConnection connection, byte[] message)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            reader.BaseStream.Position = reader.ReadInt32();
            if ((reader.ReadUInt16() != 0xFFFF) || (reader.ReadUInt16() != 10))
            {
                throw new IOException("Only sp_executesql is served");
            }
            reader.ReadUInt16();
            string sql = null;
            List<SqliteParameter> parameters = new List<SqliteParameter>();
            for (int index = 0; reader.BaseStream.Position < message.Length; index++)
            {
                string name = new string(reader.ReadChars(reader.ReadByte()));
                // Each parameter's status byte is skipped, so output parameters are never sent
                // back; SQL Server returns them in RETURNVALUE tokens.
                reader.ReadByte();
                object value = Program.ReadValue(reader);
                if (index == 0)
                {
                    sql = (string)value;
                }
                else if (index > 1)
                {
                    parameters.Add(new SqliteParameter(name, value));
                }
            }
            return this.Execute(connection, sql, parameters);
        }

        private static object ReadValue(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            if (type == 0x26)
            {
                reader.ReadByte();
                byte length = reader.ReadByte();
                return (length == 0) ? (object)DBNull.Value : (object)reader.ReadInt32();
            }
            if (type == 0xE7)
            {
                reader.ReadUInt16();
                reader.ReadBytes(5);
                ushort length = reader.ReadUInt16();
                return (length == 0xFFFF) ? (object)DBNull.Value : (object)Encoding.Unicode.GetString(reader.ReadBytes(length));
            }
            throw new IOException("Unsupported parameter type " + type);
        }

        /// <summary>
        /// Runs one statement in SQLite and answers with its rows and count, or with an ERROR token.
        /// </summary>
        private byte[] Execute(SqliteConnection connection, string sql, List<SqliteParameter> parameters)
        {
            // T-SQL's N'...' literals and + between strings, in SQLite's words.
            sql = Regex.Replace(sql, @"(?<='\s*)\+|\+(?=\s*N?')", "||");
            // These are the only two rewritings made; any other T-SQL syntax reaches SQLite
            // unchanged and either fails there or follows SQLite's own meaning.
            sql = Regex.Replace(sql, @"\bN'", "'");
            BinaryWriter writer = new BinaryWriter(new MemoryStream());
            try
            {
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                command.Parameters.AddRange(parameters);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    long count = reader.RecordsAffected;
                    if (reader.FieldCount > 0)
                    {
                        count = Program.WriteRows(writer, reader);
                    }
                    Program.WriteDone(writer, 0x10, count);
                }
            }
            catch (SqliteException exception)
            {
                writer = new BinaryWriter(new MemoryStream());
                Program.WriteError(writer, exception.Message);
                Program.WriteDone(writer, 0x02, 0);
            }
            return ((MemoryStream)writer.BaseStream).ToArray();
        }

        private static long WriteRows(BinaryWriter writer, SqliteDataReader reader)
        {
            bool[] integer = new bool[reader.FieldCount];
            writer.Write((byte)0x81);
            writer.Write((ushort)reader.FieldCount);
            for (int column = 0; column < reader.FieldCount; column++)
            {
                // A column's type is taken only from SQLite's declared type name: one that holds
                // INT goes out as a nullable four-byte int, and everything else as nullable
                // nvarchar of 8000 bytes with one fixed collation; SQL Server describes each
                // column by its real type, length and nullability.
                integer[column] = reader.GetDataTypeName(column).ToUpperInvariant().Contains("INT");
                writer.Write((uint)0);
                writer.Write((ushort)0x0001);
                if (integer[column])
                {
                    writer.Write(new byte[] { 0x26, 0x04 });
                }
                else
                {
                    writer.Write((byte)0xE7);
                    writer.Write((ushort)8000);
                    writer.Write(Collation);
                }
                writer.Write(Program.VarChar(reader.GetName(column)));
            }
            long count = 0;
            while (reader.Read())
            {
                writer.Write((byte)0xD1);
                for (int column = 0; column < reader.FieldCount; column++)
                {
                    if (integer[column])
                    {
                        writer.Write((byte)(reader.IsDBNull(column) ? 0 : 4));
                        if (!reader.IsDBNull(column))
                        {
                            writer.Write(reader.GetInt32(column));
                        }
                    }
                    else if (reader.IsDBNull(column))
                    {
                        writer.Write((ushort)0xFFFF);
                    }
                    else
                    {
                        byte[] text = Encoding.Unicode.GetBytes(reader.GetString(column));
                        writer.Write((ushort)text.Length);
                        writer.Write(text);
                    }
                }
                count++;
            }
            return count;
        }

        private static void WriteError(BinaryWriter writer, string text)
        {
            byte[] server = Program.VarChar("127.0.0.1");
            writer.Write((byte)0xAA);
            writer.Write((ushort)(4 + 1 + 1 + 2 + (text.Length * 2) + server.Length + 1 + 4));
            // Every SQLite failure is sent as error 50000 with state 1 and class 16, so a client
            // never sees the SQL Server error number or severity that the same failure would have
            // produced there.
            writer.Write(50000);
            writer.Write((byte)1);
            writer.Write((byte)16);
            writer.Write((ushort)text.Length);
            writer.Write(Encoding.Unicode.GetBytes(text));
            writer.Write(server);
            writer.Write((byte)0);
            writer.Write(1);
        }
    }
}
