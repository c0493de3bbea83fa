/*
 * Holds a longitude and latitude pair as doubles.
 */
using UnityEngine;
using System;

namespace FyberPlugin
{
    public class Location
    {
        public System.Double Long { get; set; }
        public System.Double Lat { get; set; }
    }
}
