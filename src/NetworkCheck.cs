/*
 * IsInternet returns true without probing anything; its catch only rethrows, so callers get no
 * real connectivity answer here.
 */
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System;




using System.Net.Http;

using System.Net.Http.Headers;
using Xamarin.Forms;

namespace FireAlert
{
    public class NetworkCheck
    {


        public  static bool IsInternet()
        {
           
            try
            {
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }




    }
}
