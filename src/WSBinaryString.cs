/*
 * Decodes a flat byte buffer into typed values by walking a cursor through it along an ordered
 * list of field descriptors. ConvertByte moves the cursor and calls the readers below, which take
 * an absolute offset and never advance it themselves.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class WSBinaryString
{
    public WSBinaryString()
    {
    }

    /// <summary>
    /// Returns one object per descriptor, in descriptor order; i is the byte cursor into binary.
    /// </summary>
    public static object[] ConvertByte(List<WSManager.DataSize> datas, byte[] binary)
    {
        object[] Objs = new object[datas.Count];
        int i = 0;

        int nIndexCount = 0;
        foreach (WSManager.DataSize data in datas)
        {
            int nSizeIncrement = data.size;
            if (data.dataType == WSConst.DataType.CHAR)
            {
                Objs[nIndexCount++] = GetChar(binary, i);
            }
            else if (data.dataType == WSConst.DataType.INT)
            {
                Objs[nIndexCount++] = GetInt(binary, i);
            }
            else if (data.dataType == WSConst.DataType.LONG)
            {
                Objs[nIndexCount++] = GetLong(binary, i);
            }
            else if (data.dataType == WSConst.DataType.LIST)
            {
                // LIST is a 4-byte length prefix followed by that many raw bytes; with prefix 10
                // at i = 0, bytes 4 to 13 are copied and i ends at 14.
                nSizeIncrement = GetLong(binary, i);
                i += 4;
                Objs[nIndexCount++] = GetBytes(binary, i, nSizeIncrement);
            }
            else if (data.dataType == WSConst.DataType.LIST_STRING)
            {
                // LIST_STRING works the same way with a 2-byte prefix; prefix 5 at i = 0 decodes
                // bytes 2 to 6 and i ends at 7.
                nSizeIncrement = GetInt(binary, i);
                i += 2;
                Objs[nIndexCount++] = GetString(binary, i, nSizeIncrement);
            }
            else
            {
                Objs[nIndexCount++] = GetString(binary, i, data.size);
            }
            i += nSizeIncrement;
        }
        return Objs;
    }

    public static char GetChar(byte[] binary, int index)
    {
        char result = ' ';
        // Out-of-range reads are logged and yield a space instead of throwing.
        if (index < 0 || binary == null || binary.Length <= index)
        {
            UnityEngine.Debug.LogError("WSBinaryString.GetChar() Error");
            return result;
        }

        result = (char)(binary[index]);
        return result;

    }

    public static string GetString(byte[] binary, int index, int length)
    {
        string result = string.Empty;

        try
        {
            result = System.Text.Encoding.UTF8.GetString(binary, index, length);
            result = result.Trim();
        }
        catch (Exception e)
        {
            // Decode failures, such as a range past the end of the buffer, are logged and yield an
            // empty string.
            UnityEngine.Debug.Log("Error to decode string: " + e.ToString());
        }

        return result;
    }

    public static int GetInt(byte[] binary, int index)
    {
        // Reads two bytes as a signed value in the machine's byte order.
        return System.BitConverter.ToInt16(binary, index);
    }

    public static int GetLong(byte[] binary, int index)
    {
        return System.BitConverter.ToInt32(binary, index);
    }

    public static byte[] GetBytes(byte[] binary, int index, int length)
    {
        byte[] bytes = new byte[length];
        for (int i = 0; i < length; i++)
        {
            bytes[i] = binary[index + i];
        }

        return bytes;
    }
}
