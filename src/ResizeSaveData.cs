namespace PrisaBex {
    class ResizeSaveData {
        public ulong serial;
        public string partNo;

        //working loads
        public float workingLoad;
        public float workingMaxSingleLoad;
        public float workingLength;

        //resize store adjusted diameter if ever resized
        public bool adjusted;
        /// <summary>
        /// Defaults to 0, and tableUsedName to null, until explicitly assigned.
        /// </summary>
        public float adjustedDiameter;
        public string tableUsedName;
    }
}
