/*
 * Masks the first two dot-separated parts of an address with the same number of asterisks and
 * keeps the rest.
 */
using System;

namespace BELROREL.DICOMSDK.ZeroConfig
{
  public class CommonTools
  {
    public static string IpAddressMask(string ipAddress)
    {
      var maskAddress = "";
      var splitAddress = ipAddress.Split('.');

      for (var i = 0; i < 2 && i < splitAddress.Length; i++)
      {
        splitAddress[i] = "".PadLeft(splitAddress[i].Length, '*');
      }

      for (var i = 0; i < splitAddress.Length; i++)
      {
        maskAddress += splitAddress[i];
        if (i < splitAddress.Length - 1)
        {
          maskAddress += ".";
        }
      }

      return maskAddress;
    }

  }
}
