/*
 * Holds one tasbeeha's text, count, creation time and Id, and can make a copy of it with a new
 * count.
 */
using System;

namespace Tasbeeha.Mobile.Models
{
    public class Tasbeeha : BaseModel
    {
        private DateTimeOffset _createdAt;
        public DateTimeOffset CreatedAt { get => _createdAt; set => SetProperty(ref _createdAt, value); }


        private string _text;
        public string Text { get => _text; set => SetProperty(ref _text, value); }


        private int _count;
        public int Count { get => _count; set => SetProperty(ref _count, value); }

        /// <summary>
        /// Builds a new instance instead of changing this one. Tasbeeha does not override Equals,
        /// so a setter comparing by reference, such as TasbeehaViewModel.Current, sees the copy as
        /// a change.
        /// </summary>
        public Tasbeeha GetWithNewCount(int count)
        {
            return new Tasbeeha()
            {
                Id = Id,
                Text = Text,
                Count = count,
                CreatedAt = CreatedAt
            };
        }
    }
}
