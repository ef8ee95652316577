// The screen as text: what the camera sees (and the screen-space canvases), the table, an open device panel, and what
// can be tapped. Also finds the object a typed name means.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StandIns;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SageHost
{
    public static class ScreenText
    {
        // What is off the screen: inactive, hidden (a disabled renderer, zero scale), under the cards of a pile, outside
        // the camera's view; under a Canvas, what an enabled canvas shows with some alpha.
        // World objects within this distance of the camera's view count as on the screen.
        const float Margin = 0.5f;

        public static bool OnScreen(GameObject go)
        {
            if (!go.activeInHierarchy || go.GetComponent<MeshRenderer>() is MeshRenderer r && !r.enabled)
                return false;
            float alpha = 1f;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (t.localScale.x == 0f || t.GetComponent<HandManager>() is HandManager pile && pile.cards != null && pile.cards.Count > 0 && t != go.transform && go.GetComponent<CardInfo>() == null)
                    return false;
                if (t.GetComponent<CanvasGroup>() is CanvasGroup group)
                    alpha *= group.alpha;
                if (t.GetComponent<Canvas>() is Canvas canvas)
                    return canvas.enabled && alpha > 0.01f;
            }
            Camera cam = Camera.main;
            if (cam == null)
                return false;
            Vector3 p = go.transform.position, c = cam.transform.position;
            float halfHeight = cam.orthographicSize, halfWidth = halfHeight * Screen.width / Screen.height;
            return System.Math.Abs(p.x - c.x) <= halfWidth + Margin && System.Math.Abs(p.y - c.y) <= halfHeight + Margin;
        }

        static bool Tappable(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.GetComponents<IEventSystemHandler>().Any(h => !(h is Behaviour b) || b.enabled))
                    return true;
            return false;
        }

        static T[] GetComponents<T>(this Component c)
        {
            var list = new List<T>();
            c.GetComponents(list);
            return list.ToArray();
        }

        // The object on the screen a name (or a path A/B) means; where several match, the one on top.
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            var found = Engine.SceneObjects.Where(go => Matches(go.transform, parts, parts.Length - 1) && OnScreen(go)).ToList();
            return found.OrderByDescending(TopCard).ThenByDescending(Tappable).FirstOrDefault();
        }

        // What a tap at the object's place hits instead of it, as Unity's raycast does: the front-most collider in
        // front of it there (a shade over the table, the card on top of a pile); null when nothing covers it. A card
        // has no collider until the code gives it one.
        public static GameObject Cover(GameObject target)
        {
            if (target.GetComponent<CardInfo>() != null && target.GetComponent<BoxCollider>() == null)
                return target.transform.parent.gameObject;
            Vector3 p = target.transform.position;
            GameObject front = null;
            float frontZ = p.z - 0.001f;
            foreach (GameObject go in Engine.SceneObjects)
            {
                if (!(go.GetComponent<BoxCollider>() is BoxCollider box) || !OnScreen(go) || Related(go.transform, target.transform))
                    continue;
                Vector3 q = go.transform.position;
                if (q.z < frontZ && System.Math.Abs(p.x - q.x) <= box.size.x / 2 && System.Math.Abs(p.y - q.y) <= box.size.y / 2)
                {
                    front = go;
                    frontZ = q.z;
                }
            }
            return front;
        }

        static bool Related(Transform a, Transform b)
        {
            for (Transform t = a; t != null; t = t.parent)
                if (t == b)
                    return true;
            for (Transform t = b; t != null; t = t.parent)
                if (t == a)
                    return true;
            return false;
        }

        static bool Matches(Transform t, string[] parts, int i)
        {
            if (t == null || t.name != parts[i])
                return false;
            return i == 0 || Matches(t.parent, parts, i - 1);
        }

        static bool TopCard(GameObject go)
        {
            CardInfo card = go.GetComponent<CardInfo>();
            return card != null && card.parentHand != null && card.parentHand.cards.Count > 0 && card.parentHand.cards[^1] == card;
        }

        static GameObject Root(GameObject go)
        {
            Transform t = go.transform;
            while (t.parent != null)
                t = t.parent;
            return t.gameObject;
        }

        static string Plain(string text) => Regex.Replace(text ?? "", "<[^>]*>", "").Replace("\n", " / ").Trim();

        static string Text(GameObject go)
        {
            if (go.GetComponent<TMP_Text>() is TMP_Text tmp && tmp.enabled && tmp.color.a > 0.01f)
                return Plain(tmp.text);
            if (go.GetComponent<UnityEngine.UI.Text>() is UnityEngine.UI.Text text && text.enabled && text.color.a > 0.01f)
                return Plain(text.text);
            return "";
        }

        // Trashed cards keep their small suit and number in view, ^ where the peek spreads them; a card that wiggles (a
        // hint) is marked ~.
        static string CardText(CardInfo card, HandManager pile, SiegeManager manager) =>
            pile == manager.trashPile ? card.name + (Spread(card, pile) ? "^" : "")
                : (card.selected ? "*" : "") + (card.revealed ? card.name : "##") + (pile != manager.bonusCard && Wiggling(card.gameObject) ? "~" : "");

        // A hint wiggles an object by pulsing its scale.
        static bool Wiggling(GameObject go) => go.transform.localScale != Vector3.one;

        // The peek spreads a card when the next one lies the reveal spacing above it rather than the card spacing.
        static bool Spread(CardInfo card, HandManager pile)
        {
            int i = pile.cards.IndexOf(card);
            return i < pile.cards.Count - 1 && pile.cards[i + 1].targetPos.y - card.targetPos.y > card.cardWidth + (pile.cardSpacing + pile.revealCardSpacing) / 2;
        }

        public static void Print(TextWriter output)
        {
            var scene = Engine.SceneObjects.ToList();
            foreach (GameObject root in scene.Where(go => go.transform.parent == null))
            {
                var lines = new List<string>();
                foreach (GameObject go in scene.Where(go => Root(go) == root && OnScreen(go)))
                {
                    string text = Text(go);
                    if (text.Length > 0)
                        lines.Add("  " + go.name + ": " + text);
                }
                if (lines.Count > 0)
                {
                    output.WriteLine("[" + root.name + "]");
                    lines.ForEach(output.WriteLine);
                }
            }
            SiegeManager manager = Object.FindObjectOfType<SiegeManager>();
            if (manager != null && manager.piles.Any(p => OnScreen(p.gameObject) && p.cards != null && p.cards.Count > 0))
            {
                output.WriteLine("[Table] bottom to top, ## face down, * selected, ~ wiggling, ^ spread by the peek");
                foreach (HandManager pile in manager.piles.Concat(new[] { manager.bonusCard, manager.trashPile }))
                    output.WriteLine("  " + pile.name + ": " + string.Join(" ", (pile.cards ?? new List<CardInfo>()).Select(c => CardText(c, pile, manager)))
                        + (pile.bonus.gameObject.activeInHierarchy ? " (bonus)" : ""));
            }
            if (DeviceScreen.Current is DeviceScreen.Panel panel)
                output.WriteLine("[Alert] " + panel.Title + ": " + Plain(panel.Text) + " (tap " + string.Join(", ", panel.Buttons) + ")");
            var taps = scene.Where(go => OnScreen(go) && go.GetComponent<CardInfo>() == null && go.transform.GetComponents<IEventSystemHandler>().Length > 0 && Cover(go) == null)
                .Select(go => go.name + ((go == manager?.trash || go == manager?.trashReusable) && Wiggling(go) ? "~" : "")).Distinct();
            output.WriteLine("[Tap] " + string.Join(", ", taps));
        }
    }
}
