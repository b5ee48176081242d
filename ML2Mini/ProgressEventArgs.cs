/*
 * Carries a task kind and a progress value as event data. Both are fixed at construction, because
 * the setters are private.
 */
using System;

namespace ML2Mini
{
    public class ProgressEventArgs : EventArgs
    {
        public enum TaskType
        {
            GenerateSequence
        }

        private TaskType _taskType;
        private float _progress;

        public TaskType taskType
        {
            get { return _taskType; }
            private set { _taskType = value; }
        }

        /// <summary>
        /// Stored as passed; no range is checked or enforced.
        /// </summary>
        public float progress
        {
            get { return _progress; }
            private set { _progress = value; }
        }

        public ProgressEventArgs(TaskType taskType, float progress)
        {
            this.taskType = taskType;
            this.progress = progress;
        }
    }
}
