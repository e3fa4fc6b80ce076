/*
 * Looks up an address through the Bing Maps REST service and returns the first match as a
 * BingMapsInfo. Both methods take the same path: build a URL from a format template in Resources,
 * send a blocking GET that asks for JSON, and read the response dynamically. They then copy the
 * first resource found into the result and throw if any of its six values is missing. No state is
 * shared between calls, because each call creates and disposes its own HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Postbook.Properties;
using HttpUtility = System.Web.HttpUtility;

namespace Postbook.BingMaps
{
    /// <summary>
    /// Hilfsklasse für den Zugriff auf Bing Maps
    /// </summary>
    public static class BingMapsHelper
    {
        /// <summary>
        /// Ermittelt Informationen zu einer Adresse
        /// </summary>
        /// <param name="addressLine">Adresse</param>
        /// <param name="postalCode">Postleitzahl</param>
        /// <param name="locality">Ort</param>
        /// <returns>Informationen zur Adresse</returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="System.Net.Http.HttpRequestException"></exception>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException"></exception>
        public static BingMapsInfo GetBingMapsInfoByAddress(string addressLine, string postalCode, string locality)
        {
            // The result starts empty, and a null Latitude means that no resource has been copied
            // into it yet.
            BingMapsInfo result = new BingMapsInfo();

            // Throws only when all three parts are null or empty, so one non-empty part is enough
            // to send a request.
            if (string.IsNullOrEmpty(addressLine) && string.IsNullOrEmpty(postalCode) && string.IsNullOrEmpty(locality))
                throw new ArgumentException();

            using (HttpClient client = new HttpClient())
            {
                // Locality, postal code, address line and key fill format placeholders 0 to 3 in
                // that order, so the template must use the same positions.
                string url = string.Format(
                    Resources.BingMapsUrlByAddress,
                    HttpUtility.UrlEncode(locality),
                    HttpUtility.UrlEncode(postalCode),
                    HttpUtility.UrlEncode(addressLine),
                    Resources.BingMapsKey);

                client.DefaultRequestHeaders.Add("User-Agent", "Anything");
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                // Waits synchronously on the request; EnsureSuccessStatusCode turns a non-success
                // status into the documented HttpRequestException.
                var response = client.GetAsync(url).Result;
                response.EnsureSuccessStatusCode();
                // The parsed JSON is dynamic, so the property names below are resolved at runtime
                // and must match the response exactly.
                dynamic packageList = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);

                // Only the first resource across all sets is kept: once Latitude is set, every
                // later inner loop breaks on its first item, while sets without resources are
                // simply passed over.
                foreach (var package in packageList.resourceSets)
                {
                    foreach (var resource in package.resources)
                    {
                        if (result.Latitude.HasValue) break;
                        result.AddressLine = resource.address.addressLine;
                        result.FormattedAddress = resource.address.formattedAddress;
                        result.Locality = resource.address.locality;
                        result.PostalCode = resource.address.postalCode;
                        // Index 0 of the coordinates array is taken as latitude and index 1 as
                        // longitude.
                        result.Latitude = (double)resource.point.coordinates[0];
                        result.Longitude = (double)resource.point.coordinates[1];
                    }
                }

                // Rejects both an empty response and a partial hit; for example, a resource with
                // coordinates but no postalCode ends in KeyNotFoundException rather than a
                // half-filled result.
                if (
                    string.IsNullOrEmpty(result.AddressLine) ||
                    string.IsNullOrEmpty(result.FormattedAddress) ||
                    string.IsNullOrEmpty(result.Locality) ||
                    string.IsNullOrEmpty(result.PostalCode) ||
                    !result.Latitude.HasValue ||
                    !result.Longitude.HasValue)
                {
                    throw new KeyNotFoundException();
                }
            }

            return result;
        }

        /// <summary>
        /// Ermittelt Informationen zu einer Adresse
        /// </summary>
        /// <param name="query">Suchanfrage</param>
        /// <returns>Informationen zur Adresse</returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="System.Net.Http.HttpRequestException"></exception>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException"></exception>
        public static BingMapsInfo GetBingMapsInfoByQuery(string query)
        {
            // Works like the address lookup, but sends one free-text query instead of separate
            // address parts.
            BingMapsInfo result = new BingMapsInfo();

            // A null or empty query is rejected before any request is made.
            if (string.IsNullOrEmpty(query))
                throw new ArgumentException();

            using (HttpClient client = new HttpClient())
            {
                // The query fills placeholder 0 and the key fills placeholder 1 of this template.
                string url = string.Format(
                    Resources.BingMapsUrlByQuery,
                    HttpUtility.UrlEncode(query),
                    Resources.BingMapsKey);

                client.DefaultRequestHeaders.Add("User-Agent", "Anything");
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                var response = client.GetAsync(url).Result;
                response.EnsureSuccessStatusCode();
                dynamic packageList = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);

                foreach (var package in packageList.resourceSets)
                {
                    foreach (var resource in package.resources)
                    {
                        // The same first-match rule applies here: later resources are ignored once
                        // coordinates are set.
                        if (result.Latitude.HasValue) break;
                        result.AddressLine = resource.address.addressLine;
                        result.FormattedAddress = resource.address.formattedAddress;
                        result.Locality = resource.address.locality;
                        result.PostalCode = resource.address.postalCode;
                        result.Latitude = (double)resource.point.coordinates[0];
                        result.Longitude = (double)resource.point.coordinates[1];
                    }
                }

                // Every field must be present, so a query that matches only a region without a
                // street line also throws.
                if (
                    string.IsNullOrEmpty(result.AddressLine) ||
                    string.IsNullOrEmpty(result.FormattedAddress) ||
                    string.IsNullOrEmpty(result.Locality) ||
                    string.IsNullOrEmpty(result.PostalCode) ||
                    !result.Latitude.HasValue ||
                    !result.Longitude.HasValue)
                {
                    throw new KeyNotFoundException();
                }
            }

            return result;
        }
    }
}
