using System;
using System.Linq;

namespace BrateVik.Mobile.Core.Helpers
{
    public static class RandomGenerator
    {
        private const string Characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>A string of the given length of random letters and digits.</summary>
        public static string String(int length) => new string(Enumerable.Range(0, length).Select(_ => Characters[Random.Shared.Next(Characters.Length)]).ToArray());
    }
}
