/*
 * Builds time-stamp providers through static calls. A single factory instance is created lazily
 * and shared, but it holds no state, and every call returns a fresh TimeStampProviderImp2. The
 * full overload configures the hash algorithm, keystore, TSA URL and credentials in that order, so
 * any setter failure, such as an unknown hash name or a null URL, propagates out of
 * createInstance. The parameterless overload returns a provider with none of these set.
 */
using System;
using System.Collections;

namespace TimeStampingClientServices
{
    public class TimeStampProviderFactory
    {
        private static TimeStampProviderFactory instance;

        public static TimeStampProvider createInstance(Hashtable keystoreInfo, string tsaURL,
                                                       string hashAlgorithm, string userTsa, string passTsa)
        {
            try
            {
                if (instance == null)
                {
                    instance = new TimeStampProviderFactory();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Data);
            }

            return instance.initImplementation(keystoreInfo, tsaURL, hashAlgorithm, userTsa, passTsa);
        }

        public static TimeStampProvider createInstance()
        {
            try
            {
                if (instance == null)
                {
                    instance = new TimeStampProviderFactory();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Data);
            }

            return instance.initImplementation();
        }

        private TimeStampProvider initImplementation(Hashtable keystoreInfo, string tsaURL,
                                                     string hashAlgorithm, string userTsa, string passTsa)
        {
            // hashAlgorithm must be non-null because the setter lower-cases it; the keystore is
            // loaded before the URL is checked.
            TimeStampProviderImp2 timeStampImpl = new TimeStampProviderImp2();
            timeStampImpl.setHashAlgorithm(hashAlgorithm);
            timeStampImpl.setKeystoreInfo(keystoreInfo);
            timeStampImpl.setTsaUrl(tsaURL);
            timeStampImpl.setUserTsa(userTsa);
            timeStampImpl.setPassTsa(passTsa);

            return timeStampImpl;
        }

        private TimeStampProvider initImplementation()
        {
            TimeStampProviderImp2 timeStampImpl = new TimeStampProviderImp2();

            return timeStampImpl;
        }
    }
}
