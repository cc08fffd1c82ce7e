/*
 * Places two characters facing each other and runs a DOTween sequence in which they trade lines
 * from conv2 in turns. Each pair of lines is a look, a pause, then speech for each speaker. After
 * the last pair, the first character goes home.
 */
using DG.Tweening;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using State;
using UnityEngine;

namespace Tree.Conversation
{
    public class ConversationManager : MonoBehaviour
    {
        private string[] conv1 = new string[] {
            "Good morning!",
            "Good morning!",
            "Have you seen my pencil?",
            "What color it was?",
            "I think it was red...",
            "No, sorry",
            "Hope nobody has stolen it",
            "See you"
        };

        private string[] conv2 = new string[]
        {
            "Доброе утро!", 
            "Доброе утро!", 
            "Не видел мой карандаш?", 
            "А какого он был цвета?", 
            "Я думаю красный...", 
            "Извини, нет", 
            "Надеюсь, никто его не украл", 
            "До встречи!"
        };
        
        public void Init(BlackieInTreeController b1, BlackieInTreeController b2)
        {
            print("Init conversation: " + b1.name + " + " + b2.name);
            
            // The first character goes 150 to 200 units left and the second 150 to 200 right, on
            // the same row.
            b1.transform.SetLocalXYZ(Random.Range(-200, -150), -220, -5);
            b2.transform.SetLocalXYZ(Random.Range(200, 150), -220, -5);

            var seq = DOTween.Sequence();
            
            seq.AppendInterval(2f);

            // The loop takes two lines at a time, so the array length must be even; an odd length
            // would read past the end at i+1.
            for (int i = 0; i < conv2.Length; i+=2)
            {
                // Each intent is built outside its callback, so every closure keeps its own line.
                var i1 = new BlackieInTreeController.BlackieIntent
                {
                    testText = conv2[i],
                    disableEyes = true,
                };

                // Each turn takes 0.5 s of looking and then 3.5 s or 3.7 s of speech, so a pair
                // lasts 8.2 s after the first 2 s wait.
                seq.AppendCallback(() =>
                {
                    b1.LookAt(b2.transform.position, 1);
                });

                seq.AppendInterval(0.5f);
                seq.AppendCallback(() =>
                {
                    b1.Say(i1);
                });
                seq.AppendInterval(3.5f);

                var i2 = new BlackieInTreeController.BlackieIntent
                {
                    testText = conv2[i+1],
                    disableEyes = true,
                };

                seq.AppendCallback(() =>
                {
                    b2.LookAt(b1.transform.position, 1);
                });

                seq.AppendInterval(0.5f);
                seq.AppendCallback(() =>
                {
                    b2.Say(i2);
                });
                seq.AppendInterval(3.7f);
            }

            // The sequence starts by itself, so Init is the only call needed.
            seq.AppendCallback(() =>
            {
                print("Nicely done! Participant 1 is going home...");
                b1.GoHome();
            });
        }
    }
}
