/*
 * Lazily computes a value with the supplied function on the first read of Value and caches it.
 * Later reads return the cache until Reset is called.
 */
using System;

namespace Boom3D.CoreAudio.Common
{
    public class Proxy<T>
    {
        private bool _shouldCompute = true;
        private T _value;
        private readonly Func<T> _function;

        public T Value
        {
            get
            {
                if (_shouldCompute)
                {
                    _shouldCompute = false;
                    _value = _function();
                }
                return _value;
            }
        }

        public Proxy(Func<T> function)
        {
            _function = function;
        }

        /// <summary>
        /// Reset keeps the cached value and only marks it stale, so the function runs again on the
        /// next read.
        /// </summary>
        public void Reset()
        {
            _shouldCompute = true;
        }
    }
}
