/*
 * Checks that the address in GlobalClass.SYNC_URL answers the sync server's login check route,
 * returning true only for an HTTP 200 reply.
 */
using LorbeDor.Class;
using RestSharp;
using System;

namespace LorbeDor.APIHandler
{
    class LoginHandler : APIBaseHandler
    {
        public LoginHandler() : base(GlobalClass.SYNC_URL)
        {

        }
        public bool VerifySyncURL()
        {
            var request = new RestRequest("ANDRSYNC/Login/VerifySyncURL", Method.GET);
            request.RequestFormat = DataFormat.Json;
            request.AddHeader("Content-Type", "application/json");
            IRestResponse res = Execute(request);

            return res.StatusCode == System.Net.HttpStatusCode.OK;
        }
    }
}
