/*
 * Carries one request for a memory part: the part id, region, method, data, and log and debug
 * flags. It also collects the Response objects produced for that request.
 */
using System;
using System.Collections.Generic;
using TaltaLia;

namespace ZenlaVio
{
    [Serializable]
    public class ProcessParameters
    {
        private int _eepromID;
        public int eepromID { get { return _eepromID; } set { _eepromID = value; } }
        /// <summary>
        /// The constructor does not set pid, so it stays null until assigned.
        /// </summary>
        public string pid;
        private string _region;
        public string region { get { return _region; } set { _region = value; } }

        private string _method;
        public string method { get { return _method; } set { _method = value; } }

        private byte[] _data;
        public byte[] data { get { return _data; } set { _data = value; } }

        private bool _writeLog;
        public bool writeLog { get { return _writeLog; } set { _writeLog = value; } }

        private bool _debug;
        public bool debug { get { return _debug; } set { _debug = value; } }

        private string _error;
        public string error { get { return _error; } set { _error = value; } }

        public List<Response> responseList;

        public ProcessParameters(int eepromID, string region, string method, byte[] data, bool writeLog = false)
        {
            this.eepromID = eepromID;
            this.region = region;
            this.method = method;
            this.data = data;
            this.writeLog = writeLog;
            // error starts null and responseList starts empty, so AddResponse can append without a
            // null check.
            error = null;
            responseList = new List<Response>();
        }

        public void AddResponse(Response r)
        {
            // Responses are kept in the order they are added.
            responseList.Add(r);
        }
    }
}
