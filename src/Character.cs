/*
 * Holds a character's name, set on construction and changeable later.
 */
namespace Conversator
{
    public class Character
    {
        public string Name { get; set; }
        public Character(string name)
        {
            Name = name;
        }
    }
}
