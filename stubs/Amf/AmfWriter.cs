// Stand-in for the AMF library the game used: AMF0 envelopes with AMF3 values, written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Amf
{
	public class AmfWriter
	{
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private Stream _stream;
		private Dictionary<string, int> _strings = new Dictionary<string, int>();
		private Dictionary<object, int> _objects = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		private int _objectCount;

		public AmfWriter(Stream stream)
		{
			_stream = stream;
		}

		public void WriteInt16(short value)
		{
			_stream.WriteByte((byte)(value >> 8));
			_stream.WriteByte((byte)value);
		}

		// Headers and bodies go out as AMF0 envelopes; anything else as a single AMF0 value.
		public void Write(object value)
		{
			AmfHeader header = value as AmfHeader;
			if (header != null)
			{
				WriteUtf(header.Name);
				_stream.WriteByte(header.Required ? (byte)1 : (byte)0);
				WriteWithLength(header.Value);
				return;
			}
			AmfBody body = value as AmfBody;
			if (body != null)
			{
				WriteUtf(body.Target);
				WriteUtf(body.Response);
				WriteWithLength(body.Content);
				return;
			}
			WriteAmf0Value(value);
		}

		// The avmplus-object marker switches to AMF3; each such value starts fresh reference tables.
		public void WriteAmf0Value(object value)
		{
			_strings.Clear();
			_objects.Clear();
			_objectCount = 0;
			// Every value, even a plain number or string, is written in AMF3 behind the 0x11
			// switch marker, so this stub never writes native AMF0 encodings.
			_stream.WriteByte(0x11);
			WriteAmf3Value(value);
		}

		public void WriteUtf(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
			if (bytes.Length > 0xFFFF)
				throw new ArgumentException("AMF0 string longer than 65535 bytes");
			WriteInt16((short)bytes.Length);
			_stream.Write(bytes, 0, bytes.Length);
		}

		public void WriteAmf3Value(object value)
		{
			if (value == null)
			{
				_stream.WriteByte(0x01);
				return;
			}
			if (value is bool)
			{
				_stream.WriteByte((bool)value ? (byte)0x03 : (byte)0x02);
				return;
			}
			if (value is int || value is short || value is ushort || value is byte || value is sbyte)
			{
				int number = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				if (number >= -0x10000000 && number <= 0x0FFFFFFF)
				{
					_stream.WriteByte(0x04);
					WriteU29(number & 0x1FFFFFFF);
				}
				else
				{
					_stream.WriteByte(0x05);
					WriteDouble(number);
				}
				return;
			}
			if (value is uint || value is long || value is ulong || value is float || value is double || value is decimal)
			{
				_stream.WriteByte(0x05);
				WriteDouble(Convert.ToDouble(value, CultureInfo.InvariantCulture));
				return;
			}
			string text = value as string;
			if (text != null)
			{
				_stream.WriteByte(0x06);
				WriteString(text);
				return;
			}
			if (value is DateTime)
			{
				_stream.WriteByte(0x08);
				_objectCount++;
				_stream.WriteByte(0x01);
				WriteDouble((((DateTime)value).ToUniversalTime() - Epoch).TotalMilliseconds);
				return;
			}

			Amf3Array array = value as Amf3Array;
			IList list = value as IList;
			IDictionary<string, object> members = value is Amf3Object ? ((Amf3Object)value).Properties : value as IDictionary<string, object>;
			// Typed class instances, and any other type not handled above, throw here, because
			// this stub cannot write typed AMF3 objects.
			if (array == null && list == null && members == null)
				throw new NotSupportedException("AMF3 cannot write " + value.GetType().FullName);

			_stream.WriteByte(members != null ? (byte)0x0A : (byte)0x09);
			int index;
			if (_objects.TryGetValue(value, out index))
			{
				WriteU29(index << 1);
				return;
			}
			_objects.Add(value, _objectCount++);

			if (members != null)
			{
				// Inline traits: dynamic, no sealed members, anonymous class.
				_stream.WriteByte(0x0B);
				WriteString(string.Empty);
				WritePairs(members);
				return;
			}
			if (array != null)
			{
				WriteU29((array.DenseArray.Count << 1) | 1);
				WritePairs(array.AssociativeArray);
				foreach (object item in array.DenseArray)
					WriteAmf3Value(item);
				return;
			}
			WriteU29((list.Count << 1) | 1);
			WriteString(string.Empty);
			foreach (object item in list)
				WriteAmf3Value(item);
		}

		// Name/value pairs closed by the empty string; an empty name cannot be written, so it is skipped.
		private void WritePairs(IDictionary<string, object> pairs)
		{
			foreach (KeyValuePair<string, object> pair in pairs)
			{
				if (string.IsNullOrEmpty(pair.Key))
					continue;
				WriteString(pair.Key);
				WriteAmf3Value(pair.Value);
			}
			WriteString(string.Empty);
		}

		private void WriteString(string value)
		{
			if (value.Length == 0)
			{
				_stream.WriteByte(0x01);
				return;
			}
			int index;
			if (_strings.TryGetValue(value, out index))
			{
				WriteU29(index << 1);
				return;
			}
			_strings.Add(value, _strings.Count);
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			WriteU29((bytes.Length << 1) | 1);
			_stream.Write(bytes, 0, bytes.Length);
		}

		private void WriteU29(int value)
		{
			if (value < 0 || value > 0x1FFFFFFF)
				throw new ArgumentOutOfRangeException("value", "AMF3 U29 out of range");
			if (value < 0x80)
			{
				_stream.WriteByte((byte)value);
			}
			else if (value < 0x4000)
			{
				_stream.WriteByte((byte)((value >> 7) | 0x80));
				_stream.WriteByte((byte)(value & 0x7F));
			}
			else if (value < 0x200000)
			{
				_stream.WriteByte((byte)((value >> 14) | 0x80));
				_stream.WriteByte((byte)(((value >> 7) & 0x7F) | 0x80));
				_stream.WriteByte((byte)(value & 0x7F));
			}
			else
			{
				_stream.WriteByte((byte)(((value >> 22) & 0x7F) | 0x80));
				_stream.WriteByte((byte)(((value >> 15) & 0x7F) | 0x80));
				_stream.WriteByte((byte)(((value >> 8) & 0x7F) | 0x80));
				_stream.WriteByte((byte)(value & 0xFF));
			}
		}

		private void WriteDouble(double value)
		{
			long bits = BitConverter.DoubleToInt64Bits(value);
			for (int shift = 56; shift >= 0; shift -= 8)
				_stream.WriteByte((byte)(bits >> shift));
		}

		private void WriteWithLength(object value)
		{
			MemoryStream buffer = new MemoryStream();
			new AmfWriter(buffer).WriteAmf0Value(value);
			long length = buffer.Length;
			for (int shift = 24; shift >= 0; shift -= 8)
				_stream.WriteByte((byte)(length >> shift));
			buffer.WriteTo(_stream);
		}
	}
}
