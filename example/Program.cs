// The start: a creature walks in on a player drawing a bow; Odin's doings are printed.

Scene.Build(args.Length > 0 ? args[0] : "Skeleton", 20f);
string last = null;
for (int frame = 1; frame <= 600; frame++)
{
    float t = frame / 30f;
    // The creature's edge is 0.5 m nearer than this point, since GetRadius gives 0.5.
    Scene.Creature.transform.position = new(0f, 0f, System.Math.Max(1f, 20f - 4f * t));   // there at 4.75 s, dead 3 s later
    Scene.Creature.m_health = t < 7.75f ? 100f : 0f;
    if (t <= 5f) { ZInput.held.Add("Attack"); } else { ZInput.held.Clear(); }
    Scene.Frame();

    string now = $"{Scene.Player.GetCurrentWeapon().m_shared.m_name} | attack {(Scene.Player.m_attackHold ? "on" : "off")} | " +
                 $"Odin: {(Scene.Line?.gameObject.activeSelf == true ? Scene.Line.text : "-")}";
    // Printed only on a change, so the 600 frames give a few lines.
    if (now != last) { System.Console.WriteLine($"{t,5:0.00} s  {now}"); }
    last = now;
}
